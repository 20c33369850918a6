/*
 * Shows the plug-in's name and a loading line in a box with no control box until its timer closes
 * it. Each tick counts up, and the count reaching NSecs closes the form, so NSecs 3 with
 * Timer_interval 1000 closes it on the third tick, about three seconds after Timer_enabled starts
 * the timer.
 */
using System.Drawing;
using System.Windows.Forms;
using BrinoNor.classes;

namespace BrinoNor.forms
{
    /// <summary>
    /// Shown modal while the plug-in loads; its timer closes it after NSecs ticks.
    /// </summary>
    public class FrmSplash : Form
    {
        private readonly Timer timer = new Timer();
        private int ticks;

        public int NSecs { get; set; }
        public int Timer_interval { get { return timer.Interval; } set { timer.Interval = value; } }
        public bool Timer_enabled { get { return timer.Enabled; } set { timer.Enabled = value; } }

        public FrmSplash()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 120);
            Controls.Add(new Label
            {
                Text = AppModule.AppName + "\n\n" + AppModule.Translate("LOADING", "Loading") + "...",
                Font = new Font(Font.FontFamily, 14),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            });
            timer.Tick += (s, e) =>
            {
                // An NSecs of 1 or less closes the form on the first tick.
                if (++ticks < NSecs) return;
                timer.Stop();
                Close();
            };
        }
    }
}
