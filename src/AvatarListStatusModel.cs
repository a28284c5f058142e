/*
 * Holds the deserialized avatar "rows" and exposes them as generic image entries through the
 * IImageinfo interface.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using TorraRex.Img;

/// <summary>
/// 通信したら帰ってくるステータス
/// </summary>
namespace TorraRex
{
    [JsonObject("AvatarListStatus")]
    public class AvatarListStatusModel : IImageinfo
    {
        [JsonProperty("rows")]
        public List<AvatarModelInfo> list;

        public List<ImageInfo> GetImageinfos()
        {
            // Maps aid, avatar_name and thumb onto id, name and url; a null list makes Select
            // throw.
            return list.Select(x => new ImageInfo { id = x.aid, name = x.avatar_name, url = x.thumb }).ToList();
        }
    }
}
