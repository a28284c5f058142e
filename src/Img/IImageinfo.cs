using System.Collections.Generic;

namespace TorraRex.Img
{
    /// <summary>
    /// A list reply whose entries carry a picture URL, so ImageManager can fetch them.
    /// </summary>
    public interface IImageinfo
    {
        List<ImageInfo> GetImageinfos();
    }
}
