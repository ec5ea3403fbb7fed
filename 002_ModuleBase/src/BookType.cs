/// <summary>
/// 书籍类型
/// </summary>
public enum BookType
{
    /// <summary>
    /// Unknown is 0, so a default or unset value reads as Unknown.
    /// </summary>
    Unknown = 0,
    PDF = 1,
    Epub = 2,
}
