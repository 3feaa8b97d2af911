// Stand-in for DevExpress' style source of editors (DevExpress.XtraEditors.IStyleController), e.g. a layout control.
namespace DevExpress.XtraEditors
{
    public interface IStyleController
    {
    }
}
