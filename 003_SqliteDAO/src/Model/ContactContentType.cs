/*
 * Kinds of labelled contact entries, each pinned to an explicit number.
 */
namespace SqliteDAO.Model
{
  #region enum 标签类型
  public enum ContactContentType
  {
    Phone = 0,
    Url = 1,
    Email = 2,
    Address = 3,
    IM = 4,
    Relation = 5,
    Anniversary = 6
  }
  #endregion
}
