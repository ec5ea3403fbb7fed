/*
 * Declares an attachment model type with no fields and an empty constructor.
 */
namespace Service.Export.Model.SocailModel
{
    public class SocialAttachModel
    {
        public SocialAttachModel()
        { }
    }
}
