namespace BelteLin.Caching.Internal
{
    /// <summary>
    /// 过期模式
    /// </summary>
    public enum ExpirationMode
    {
        /// <summary>
        /// 绝对过期
        /// </summary>
        Absolute,

        /// <summary>
        /// 滑动过期
        /// </summary>
        Sliding,

        /// <summary>
        /// 永久
        /// </summary>
        ForEver,

        /// <summary>
        /// 普通过期
        /// </summary>
        Normal
    }
}
