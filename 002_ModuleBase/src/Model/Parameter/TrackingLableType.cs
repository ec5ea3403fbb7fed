namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// Values follow declaration order from By = 0, so inserting a label shifts every later one.
    /// </summary>
    public enum TrackingLableType
    {
        /// <summary>
        /// Combined labels such as ByType are separate members, not flag combinations.
        /// </summary>
        By,
        Type,
        Way,
        Result,
        Amount,
        Brand,
        Click,
        OS,
        Page,
        From,
        Email,
        ByType,
        ByWay,
        ByWayType,
        ByBrand,
        ByOS,
        ByFrom,
        ByUrl,
        ClickModel,
        ByStatus,
        EmailResult,
        PageResult,
        Pop,
        PopBrand,
        FromType,
        ResultType,
        AmountType,
        ToResult,
        ToOperate,
        TypeResult,
        TypeToResult,
        TypeToOperate,
        TypeOperate,
        WayToResult,
        WayToOperate
    }
}
