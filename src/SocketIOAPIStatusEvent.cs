/*
 * Defines the Newtonsoft.Json target types for socket status payloads, binding each member to a
 * wire key through JsonProperty so that C# member names can differ from the keys. Only two classes
 * carry behavior: they implement TorraRex.Img.IImageinfo and project their deserialized rows into
 * ImageInfo lists. Shapes repeat across classes. Acknowledgements carry msg, q and type.
 * Login-style replies carry msg, token, type and uid. Transform updates carry uid with x, y and z.
 * Most list replies keep their entries under rows.
 */
namespace TorraRex
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Same layout as PutScaleStatusModel: a uid and three float components. The JsonObject string
    /// only sets the attribute's Id, and key mapping comes from each JsonProperty name. Renaming a
    /// C# member therefore leaves reading unchanged, while editing a JsonProperty string changes
    /// which key is read.
    /// </summary>
    [JsonObject("changeScaleStatus")]
    public class ChangeScaleStatusModel
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("x")]
        public float x { get; set; }

        [JsonProperty("y")]
        public float y { get; set; }

        [JsonProperty("z")]
        public float z { get; set; }
    }

    /// <summary>
    /// Login-style shape shared with ConnectedStatusModel and ErrorLoginStatusModel, and with
    /// ReplyBcCretStatusModel plus authed. Here type is an int, so a JSON type that is not a number
    /// or numeric string fails conversion.
    /// </summary>
    [JsonObject("commandInfoStatus")]
    public class CommandInfoStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }
    }

    [JsonObject("connectedStatus")]
    public class ConnectedStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }
    }

    /// <summary>
    /// Acknowledgement shape of msg, q and type. The deleted, moved and saved status models below
    /// repeat these three keys, each as its own class.
    /// </summary>
    [JsonObject("deletedGlobalKeyValueStatus")]
    public class DeletedGlobalKeyValueStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("deletedUserKeyValueStatus")]
    public class DeletedUserKeyValueStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("deletedWorldItemStatus")]
    public class DeletedWorldItemStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("errorLoginStatus")]
    public class ErrorLoginStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }
    }

    [JsonObject("messageListStatus")]
    public class MessageListStatusModel
    {
        /// <summary>
        /// A public field rather than a property; Newtonsoft.Json binds annotated fields the same
        /// way. If the rows key is absent, list stays null, so readers must check it before
        /// iterating. Page, total, uid and wid arrive alongside the rows.
        /// </summary>
        [JsonProperty("rows")]
        public List<Message> list;
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("wid")]
        public int Wid { get; set; }
    }

    [JsonObject("movedWorldItemStatus")]
    public class MovedWorldItemStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("putAvailableStatus")]
    public class PutAvailableStatusModel
    {
        [JsonProperty("from_uid")]
        public int FromUid { get; set; }
    }

    [JsonObject("putAvatarListStatus")]
    public class PutAvatarListStatusModel
    {
        [JsonProperty("rows")]
        public List<AvatarModelInfo> list;
    }

    [JsonObject("putBcCrestListStatus")]
    public class PutBcCrestListStatusModel
    {
        /// <summary>
        /// Unlike the other list models, these entries are read from the key list, not rows.
        /// </summary>
        [JsonProperty("list")]
        public List<BcCrestInfo> list;
    }

    /// <summary>
    /// Several keys here, such as co_name, tel and user_name, are typed int, while
    /// PutPfDataStatusModel reads them as strings. For these int keys, Newtonsoft.Json accepts JSON
    /// numbers or numeric strings and throws on other text. to_uid is read as a float.
    /// </summary>
    [JsonObject("putBcDataStatus")]
    public class PutBcDataStatusModel
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("authed")]
        public int Authed { get; set; }

        [JsonProperty("career")]
        public string Career { get; set; }

        /// <summary>
        /// c_time is parsed into a DateTime by Newtonsoft.Json's date handling, whereas
        /// RecieveMsgStatusModel keeps its c_time as raw text.
        /// </summary>
        [JsonProperty("c_time")]
        public DateTime CTime { get; set; }

        [JsonProperty("co_belongs")]
        public int CoBelongs { get; set; }

        [JsonProperty("co_name")]
        public int CoName { get; set; }

        [JsonProperty("fax")]
        public int Fax { get; set; }

        [JsonProperty("holidays")]
        public string Holidays { get; set; }

        [JsonProperty("hp")]
        public string Hp { get; set; }

        [JsonProperty("mobile")]
        public int Mobile { get; set; }

        [JsonProperty("pub_kana")]
        public int PubKana { get; set; }

        [JsonProperty("pub_name")]
        public int PubName { get; set; }

        [JsonProperty("services")]
        public string Services { get; set; }

        [JsonProperty("tel")]
        public int Tel { get; set; }

        [JsonProperty("to_uid")]
        public float ToUid { get; set; }

        [JsonProperty("user_name")]
        public int UserName { get; set; }
    }

    [JsonObject("putFavoriteListStatusModel")]
    public class PutFavoriteListStatusModel
    {
        [JsonProperty("rows")]
        public List<SWFavorite> list;
    }

    [JsonObject("putGlobalKeyValueStatus")]
    public class PutGlobalKeyValueStatusModel
    {
        /// <summary>
        /// rows is an array of lists, so the JSON must nest arrays. For example, [[a, b], [c]]
        /// gives list.Length 2, holding lists of 2 and 1 entries; a flat array of objects fails to
        /// deserialize. The key-value, user key-value and world key-value models below use the same
        /// nesting.
        /// </summary>
        [JsonProperty("rows")]
        public List<GlobalKeyValue>[] list;
    }

    [JsonObject("putItemListStatus")]
    public class PutItemListStatusModel : TorraRex.Img.IImageinfo
    {
        /// <summary>
        /// Held as an array, and GetImageinfos walks it in index order.
        /// </summary>
        [JsonProperty("rows")]
        public Item[] list;
        /// <summary>
        /// Builds one ImageInfo per item in array order. file_name becomes name, file_time becomes
        /// date, iid becomes id as a string (iid 42 gives "42"), and thumb becomes url. An empty
        /// array yields an empty list. A null list, left when rows is absent, makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public List<TorraRex.Img.ImageInfo> GetImageinfos()
        {
            return this.list.Select(x => new TorraRex.Img.ImageInfo() 
            { 
                name = x.file_name,
                date = x.file_time,
                id = x.iid.ToString(),
                url = x.thumb
            }).ToList();
        }
    }

    [JsonObject("putKeyValueStatus")]
    public class PutKeyValueStatusModel
    {
        [JsonProperty("rows")]
        public List<MyKeyValue>[] list;
    }

    [JsonObject("putPfDataStatus")]
    public class PutPfDataStatusModel
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("career")]
        public string Career { get; set; }

        [JsonProperty("co_belongs")]
        public string CoBelongs { get; set; }

        [JsonProperty("co_name")]
        public string CoName { get; set; }

        [JsonProperty("co_position")]
        public string CoPosition { get; set; }

        [JsonProperty("fax")]
        public string Fax { get; set; }

        [JsonProperty("holidays")]
        public string Holidays { get; set; }

        [JsonProperty("hp")]
        public string Hp { get; set; }

        [JsonProperty("icon")]
        public string IconURL { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("pub_kana")]
        public string PubKana { get; set; }

        [JsonProperty("pub_name")]
        public string PubName { get; set; }

        [JsonProperty("services")]
        public string Services { get; set; }

        /// <summary>
        /// Each sf_ key is a separate int that sits beside the string field with the same suffix,
        /// for example sf_tel beside tel; the two are deserialized independently.
        /// </summary>
        [JsonProperty("sf_address")]
        public int sfAddress { get; set; }

        [JsonProperty("sf_career")]
        public int sfCareer { get; set; }

        [JsonProperty("sf_co_belongs")]
        public int sfCoBelongs { get; set; }

        [JsonProperty("sf_co_name")]
        public int sfCoName { get; set; }

        [JsonProperty("sf_co_position")]
        public int sfCoPosition { get; set; }

        [JsonProperty("sf_fax")]
        public int sfFax { get; set; }

        [JsonProperty("sf_holidays")]
        public int sfHolidays { get; set; }

        [JsonProperty("sf_hp")]
        public int sfHp { get; set; }

        [JsonProperty("sf_mobile")]
        public int sfMobile { get; set; }

        [JsonProperty("sf_pub_kana")]
        public int sfPubKana { get; set; }

        [JsonProperty("sf_pub_name")]
        public int sfPubName { get; set; }

        [JsonProperty("sf_services")]
        public int sfServices { get; set; }

        [JsonProperty("sf_tel")]
        public int sfTel { get; set; }

        [JsonProperty("tel")]
        public string Tel { get; set; }

        [JsonProperty("to_uid")]
        public int ToUid { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Position update: a uid plus x, y and z floats, the same layout as the rotation and scale
    /// models that follow. Absent coordinate keys stay 0.
    /// </summary>
    [JsonObject("putPositionStatus")]
    public class PutPositionStatusModel
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("x")]
        public float x { get; set; }

        [JsonProperty("y")]
        public float y { get; set; }

        [JsonProperty("z")]
        public float z { get; set; }
    }

    [JsonObject("putRotationStatus")]
    public class PutRotationStatusModel
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("x")]
        public float x { get; set; }

        [JsonProperty("y")]
        public float y { get; set; }

        [JsonProperty("z")]
        public float z { get; set; }
    }

    [JsonObject("putScaleStatus")]
    public class PutScaleStatusModel
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("x")]
        public float x { get; set; }

        [JsonProperty("y")]
        public float y { get; set; }

        [JsonProperty("z")]
        public float z { get; set; }
    }

    [JsonObject("putUserKeyValueStatus")]
    public class PutUserKeyValueStatusModel
    {
        [JsonProperty("rows")]
        public List<UserKeyValue>[] list;
    }

    [JsonObject("putVersionStatus")]
    public class PutVersionStatusModel
    {
        /// <summary>
        /// pf1_ver is read as a nested AssetPlatform object, so its JSON value must be an object
        /// shaped like that type; a bare number or string fails conversion.
        /// </summary>
        [JsonProperty("pf1_ver")]
        public AssetPlatform pf1Version { get; set; }
    }

    [JsonObject("putWebCallURLStatus")]
    public class PutWebCallURLStatusModel
    {
        [JsonProperty("available")]
        public int Available { get; set; }

        [JsonProperty("to_uid")]
        public int ToUid { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    [JsonObject("putWorldItemListStatus")]
    public class PutWorldItemListStatusModel
    {
        [JsonProperty("rows")]
        public WorldItem[] list;
    }

    [JsonObject("putWorldKeyValueStatus")]
    public class PutWorldKeyValueStatusModel
    {
        [JsonProperty("rows")]
        public List<WorldKeyValue>[] list;
    }

    [JsonObject("recieveAnimeStatusModel")]
    public class RecieveAnimeStatusModel
    {
        [JsonProperty("from_uid")]
        public int FromUid { get; set; }

        [JsonProperty("text")]
        public string text { get; set; }
    }

    [JsonObject("recieveChangeAvatarListStatus")]
    public class RecieveChangeAvatarListStatusModel
    {
        [JsonProperty("aid")]
        public string aid { get; set; }

        /// <summary>
        /// avatar_file is a public field holding a nested AssetPlatform, while aid and from_uid are
        /// properties; Newtonsoft.Json fills both kinds through their JsonProperty keys.
        /// </summary>
        [JsonProperty("avatar_file")]
        public AssetPlatform avatar_file;

        [JsonProperty("from_uid")]
        public int from_uid { get; set; }
    }

    [JsonObject("recieveCharCmpAvatarStatus")]
    public class RecieveCharCmpAvatarStatusModel
    {
        [JsonProperty("cond")]
        public int cond { get; set; }

        [JsonProperty("uid")]
        public int uid { get; set; }
    }

    [JsonObject("recieveMsgStatus")]
    public class RecieveMsgStatusModel
    {
        /// <summary>
        /// Kept as text, so no date parsing happens during deserialization of this model.
        /// </summary>
        [JsonProperty("c_time")]
        public string Ctime { get; set; }

        [JsonProperty("msg")]
        public string Message { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }
    }

    [JsonObject("recieveTxtStatus")]
    public class RecieveTxtStatusModel
    {
        [JsonProperty("data")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Adds authed to the login-style shape used by ConnectedStatusModel and the others.
    /// </summary>
    [JsonObject("replyBcCretStatus")]
    public class ReplyBcCretStatusModel
    {
        [JsonProperty("authed")]
        public int Authed { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }
    }

    [JsonObject("requestWebCallURLStatus")]
    public class RequestWebCallURLStatusModel
    {
        [JsonProperty("to_uid")]
        public int ToUid { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("user_name")]
        public string Username { get; set; }
    }

    [JsonObject("savedGlobalKeyValueStatus")]
    public class SavedGlobalKeyValueStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("savedWorldItemStatus")]
    public class SavedWorldItemStatusModel
    {
        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("q")]
        public int Q { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }

    [JsonObject("userListStatus")]
    public class UserListStatusModel
    {
        [JsonProperty("rows")]
        public List<User> list;
    }

    [JsonObject("userLoginStatus")]
    public class UserLoginStatusModel
    {
        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("msg")]
        public string Message { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// type is a string here, while the other login-style models read type as int. A numeric
        /// JSON type is still accepted and stored as its text, so 1 becomes "1".
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Mixes public fields with properties. The fields are the nested avatar objects and the float
    /// values rx, ry, rz, sx, sy, sz, x, y and z. Newtonsoft.Json binds both kinds through
    /// JsonProperty, and any absent float key stays 0.
    /// </summary>
    [JsonObject("worldInOutStatus")]
    public class WorldInOutStatusModel
    {
        [JsonProperty("aid")]
        public string Aid { get; set; }

        [JsonProperty("avatar_file")]
        public AssetPlatform avatar_file;

        [JsonProperty("avatar_time")]
        public AssetChangeDateTime avatar_time;

        [JsonProperty("chr_avatar")]
        public ChromaKey chr_avatar;

        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Parsed into a DateTime by Newtonsoft.Json's date handling, unlike avatar_time, which is
        /// read into the nested AssetChangeDateTime type.
        /// </summary>
        [JsonProperty("icon_time")]
        public DateTime IconTime { get; set; }

        [JsonProperty("is_exist")]
        public bool IsExist { get; set; }

        [JsonProperty("length")]
        public bool Length { get; set; }

        [JsonProperty("platform")]
        public int Platform { get; set; }

        [JsonProperty("rx")]
        public float rx;

        [JsonProperty("ry")]
        public float ry;

        [JsonProperty("rz")]
        public float rz;

        [JsonProperty("sx")]
        public float sx;

        [JsonProperty("sy")]
        public float sy;

        [JsonProperty("sz")]
        public float sz;

        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("waid")]
        public string Waid { get; set; }

        [JsonProperty("x")]
        public float x;

        [JsonProperty("y")]
        public float y;

        [JsonProperty("z")]
        public float z;
    }

    [JsonObject("worldListStatus")]
    public class WorldListStatusModel : TorraRex.Img.IImageinfo
    {
        [JsonProperty("rows")]
        public List<World> list;
        /// <summary>
        /// Only worlds whose world_file.mac is not the empty string become ImageInfo entries. A
        /// null mac differs from "" and is kept, while a null world_file throws
        /// NullReferenceException. For three worlds where one has mac "", two entries result in
        /// list order, each using wid as a string id and world_thumb as url. A null list makes
        /// Where throw ArgumentNullException.
        /// </summary>
        public List<TorraRex.Img.ImageInfo> GetImageinfos()
        {
            return list.Where(x=>x.world_file.mac != "").Select(x => new TorraRex.Img.ImageInfo()
            {
                name = x.world_name,
                date = x.world_thumb_time,
                id = x.wid.ToString(),
                url = x.world_thumb
            }).ToList();
        }
    }

    [JsonObject("worldUserListStatus")]
    public class WorldUserListStatusModel
    {
        /// <summary>
        /// Rows are read into a List; if the key is absent, list stays null.
        /// </summary>
        [JsonProperty("rows")]
        public List<WorldUser> list;
    }
}
