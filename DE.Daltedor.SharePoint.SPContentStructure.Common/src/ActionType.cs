/*
 * Lists the kinds of action an element can carry; None is zero.
 */
namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    public enum ActionType
    {
        None,
        AddOrUpdate,
        Replace,
        AddOrUpdateOrReplace,
        Delete,
        Move
    }
}
