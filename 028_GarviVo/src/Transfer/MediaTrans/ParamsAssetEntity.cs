/*
 * Carries a media type name and an asset id as two plain settable string properties.
 */
namespace GarviVo.Transfer.MediaTrans
{
  public   class ParamsAssetEntity
    {
      /// <summary>
      /// MediaType名称
      /// </summary>
      public string MediaTypeStr
      {
          set;
          get;
      }
      /// <summary>
      /// 资源Id
      /// </summary>
      public string AssetID
      {
          set;
          get;
      }
    }
}
