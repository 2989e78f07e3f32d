/*
 * Adds to the main form a handler that passes a float level on to UpdateVolumeMeter, plus private
 * enums for size modes and up/down selection direction.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using static Mob.Program;
using Label = System.Windows.Forms.Label;
using Timer = System.Windows.Forms.Timer;

namespace Mob
{
    public partial class Form1 : Form
    {
		void OnMaximumCalculated(object sender, float level)
		{
			UpdateVolumeMeter(level);
		}

		/// <summary>
		/// None is zero, so a default-initialized field of this type reads as None.
		/// </summary>
		private enum FormSizeMode
		{
			None = 0,
			Small = 1,
			Medium = 2,
			Maximized = 3,
			Minimized = 4,
		}

		private enum SelectionDirection
		{
			None = 0,
			Up = 1,
			Down = 2,
		}
    }
}
