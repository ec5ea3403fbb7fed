/*
 * Contact detail categories with fixed, non-consecutive codes: 3, 4, 5, 12, 13, 22 and 23. none is
 * -1 for no category, so 0 matches no member.
 */
namespace GarviVo.CommonEnum
{
    public enum ContactInfoCategoryEnum
    {
        none = -1,
        Contact_PhoneNumber = 3, //按条排序，每个人的联系方式，名字后的标签    %TabIndex%此关联AddressID
        Contact_EmailAddressNumber = 4,  //按条排序，每个人的联系方式，名字后的标签  %TabIndex%此关联AddressID
        Contact_RelatedName = 23,//按条排序，每个人的联系方式，名字后的标签  %TabIndex%此关联AddressID
        Contact_IM=13,
        Contact_URL = 22,
        Contact_Date=12,
        Contact_StreetAddress=5 //按个排序，每个人的联系方式，名字后的标签  %TabIndex%此关联AddressID
    }
}
