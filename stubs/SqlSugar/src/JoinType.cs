// Stands in for SqlSugar's JoinType: how a joined table's rows are matched.
namespace SqlSugar
{
    public enum JoinType
    {
        Inner,
        Left
    }
}
