namespace Mob
{
    public partial class Form3 : Form
    {
        // 選択移動の方向
        private enum SelectionDirection2
        {
            None = 0,
            Up = 1,
            Down = 2,
        }
    }
}
