/*
 * Holds one DateTime for each platform key: win, mac, android and ios.
 */
using System;
using Newtonsoft.Json;

namespace TorraRex
{
  public class AssetChangeDateTime
  {
    public DateTime win;
    public DateTime mac;
    public DateTime android;
    public DateTime ios;
  }
}
