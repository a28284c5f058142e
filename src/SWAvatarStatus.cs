namespace TorraRex
{
    /// <summary>
    /// String states for SWAvatarInfo.avatarStatus. Compare against these constants rather than
    /// literals.
    /// </summary>
    public class SWAvatarStatus
    {
        /// <summary>
        /// 今リクエストしているアバターの情報取得中であることを示す状態です。
        /// </summary>
        public const string LOADING = "loading";
        /// <summary>
        /// すでにアバターの情報が存在していることを示す状態です。
        /// </summary>
        public const string EXISTS = "exists";
        /// <summary>
        /// アバターの情報が存在していないことを示す状態です。
        /// </summary>
        public const string NOT_EXISTS = "not_exists";
    }
}
