/*
 * Empty abstract base that the export models share as their common type.
 */
namespace Service.Export.Model
{
    public abstract class EModelBase
    {
    }
}
