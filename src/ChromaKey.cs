/*
 * Chroma key settings: SWAvatar copies col, hue, sat and bri into a material and plays url.
 */
using Newtonsoft.Json;

namespace TorraRex
{
  public class ChromaKey
  {
    public string col;
    public float hue;
    public float sat;
    public float bri;
    public string url;
  }
}
