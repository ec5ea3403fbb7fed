/*
 * Operation kinds: none is -1, Query is 0, then Insert, Modify and Delete take 1 to 3.
 */
namespace GarviVo.CommonEnum
{
    public enum InformationOperationType
    { 
        none =-1,
        Query=0,
        Insert,
        Modify,
        Delete
    }
}
