/*
 * Builds a fixed, centred About box in code: the plug-in's name with its assembly version, and one
 * close button, with captions from AppModule.Translate and English fallbacks.
 */
using System.Drawing;
using System.Windows.Forms;
using BrinoNor.classes;

namespace BrinoNor.forms
{
    /// <summary>
    /// The plug-in's name and version, and a button that closes the box.
    /// </summary>
    public class FrmAbout : Form
    {
        public FrmAbout()
        {
            Text = AppModule.Translate("ABOUT", "About") + " " + AppModule.AppName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 110);
            // GetType().Assembly is the assembly that holds FrmAbout, so the version shown is the
            // plug-in's own.
            var lblName = new Label
            {
                Name = "lblName",
                Text = AppModule.AppName + " " + AppModule.Translate("VERSION", "Version") + " " + GetType().Assembly.GetName().Version,
                TextAlign = ContentAlignment.MiddleCenter,
                Bounds = new Rectangle(10, 15, 280, 40)
            };
            var btnClose = new Button
            {
                Name = "btnClose",
                Text = AppModule.Translate("CLOSE", "Close"),
                DialogResult = DialogResult.OK,
                Bounds = new Rectangle(110, 70, 80, 26)
            };
            Controls.AddRange(new Control[] { lblName, btnClose });
            // Enter and Esc both click the close button, which closes the box with
            // DialogResult.OK.
            AcceptButton = CancelButton = btnClose;
        }
    }
}
