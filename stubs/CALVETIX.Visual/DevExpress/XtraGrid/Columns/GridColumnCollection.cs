// Stand-in for DevExpress' grid column list (DevExpress.XtraGrid.Columns): the plug-in only passes null of this type.
namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnCollection
    {
    }
}
