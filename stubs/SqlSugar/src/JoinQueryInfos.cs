// Stands in for SqlSugar's JoinQueryInfos: the join type and condition of each table after the
// first, in the order the tables are named. SqlSugarClient reads them from the lambda that builds
// this object.
namespace SqlSugar
{
    public class JoinQueryInfos
    {
        public JoinQueryInfos(JoinType joinType1, bool on1, JoinType joinType2, bool on2)
        {
        }
    }
}
