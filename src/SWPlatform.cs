/*
 * Integer platform codes 0, 1 and 2, where ALL is 0.
 */
namespace TorraRex
{
    public class SWPlatform
    {
        public const int ALL = 0;
        public const int UNITY = 1;
        public const int PLAYCANVAS = 2;
    }
}
