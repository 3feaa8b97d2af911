// Stand-in for the padding of DevExpress' layout groups (DevExpress.XtraLayout.Utils.Padding).
namespace DevExpress.XtraLayout.Utils
{
    /// <summary>
    /// Unlike DevExpress's Padding, exposes no Left, Right, Top or Bottom.
    /// </summary>
    public struct Padding
    {
        private readonly int left;
        private readonly int top;
        private readonly int right;
        private readonly int bottom;

        public Padding(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}
