namespace kwo170n
{
    using System;

    /// <summary>
    /// 自定义Cookie类，存储键值对和Cookie存续期状态
    /// </summary>
    internal sealed class CustomCookie : Asn1Codec.KeyBase
    {
        /// <summary>
        /// 会话Cookie类型常量
        /// </summary>
        internal const Int32 SessionCookie = 0;

        /// <summary>
        /// 持久Cookie类型常量
        /// </summary>
        internal const Int32 PersistentCookie = 1;

        /// <summary>
        /// Cookie值内容
        /// </summary>
        private String cookieValue;

        private Int32 lifetime;

        /// <summary>
        /// 初始化CustomCookie实例
        /// 默认创建空值的会话Cookie
        /// </summary>
        public CustomCookie() : this("", 0) { }

        /// <summary>
        /// 使用自定义内容初始化会话Cookie
        /// </summary>
        /// <param name="content">Cookie值字符串</param>
        public CustomCookie(String content) : this(content, 0) { }

        /// <summary>
        /// 使用指定内容和类型初始化Cookie
        /// </summary>
        /// <param name="content">Cookie值字符串</param>
        /// <param name="type">Cookie类型</param>
        public CustomCookie(String content, Int32 type)
        {
            // A null content is stored as is, and GetValue then returns null.
            this.cookieValue = content;
            // Any Int32 is stored as given,
            // not only SessionCookie or PersistentCookie.
            lifetime = type;
        }

        /// <summary>
        /// 获取Cookie值字符串
        /// </summary>
        /// <returns>存储的Cookie值字符串</returns>
        public String GetValue()
        {
            return cookieValue;
        }

        /// <summary>
        /// 获取Cookie存续期类型
        /// </summary>
        /// <returns>返回会话Cookie(0)或持久Cookie(1)</returns>
        public Int32 GetLifetime()
        {
            return lifetime;
        }
        /// <summary>
        /// 更新Cookie值内容
        /// </summary>
        /// <param name="content">新的Cookie值字符串</param>
        public void SetValue(String content)
        {
            this.cookieValue = content;
        }

        /// <summary>
        /// 设置Cookie存续期类型
        /// </summary>
        /// <param name="type">0-会话Cookie，1-持久Cookie</param>
        public void SetLifetime(Int32 type)
        {
            lifetime = type;
        }

        /// <summary>
        /// 实现对象克隆方法
        /// 返回当前对象的浅拷贝（仅复制引用和值类型字段）
        /// </summary>
        /// <returns>克隆后的Object实例</returns>
        public override Object Clone()
        {
            // MemberwiseClone copies every field, including the lifetime. The clone shares
            // the value string, but strings are immutable, so a later
            // SetValue on either cookie leaves the other unchanged.
            return MemberwiseClone();
        }
    }
}
