/*
 * Gathers the offset width, three switches and a layer name in a dialog laid out in code. It
 * exposes them as read-only properties that read the controls live, so a caller reads them after
 * ShowDialog returns OK. Keys typed in the width box pass through AppModule.OnlyNumbers, and the
 * layer box starts with the TempLayer setting.
 */
using System.Drawing;
using System.Windows.Forms;
using BrinoNor.classes;

namespace BrinoNor.forms
{
    /// <summary>
    /// The offset options of TK_BUFFER. OK closes it with DialogResult.OK, Cancel with
    /// DialogResult.Cancel.
    /// </summary>
    public class FrmBuffer : Form
    {
        private readonly TextBox txtOffsetWidth = new TextBox { Name = "txtOffsetWidth" };
        private readonly CheckBox chkDoubleSide = new CheckBox { Name = "chkDoubleSide", AutoSize = true };
        private readonly CheckBox chkBufferClossed = new CheckBox { Name = "chkBufferClossed", AutoSize = true };
        private readonly CheckBox chkOffsetEndsPline = new CheckBox { Name = "chkOffsetEndsPline", AutoSize = true };
        /// <summary>
        /// Field initializers run before the constructor, so the layer default is read from
        /// AppModule.AppSettings once, each time a form is made.
        /// </summary>
        private readonly TextBox txtLayerForOffsets = new TextBox { Name = "txtLayerForOffsets", Text = AppModule.AppSettings.TempLayer };

        /// <summary>
        /// Parsed again on each read with the current culture; an empty box makes it throw a
        /// FormatException.
        /// </summary>
        public double OffsetWidth => double.Parse(txtOffsetWidth.Text);
        public bool DoubleSide => chkDoubleSide.Checked;
        public bool BufferClossed => chkBufferClossed.Checked;
        public bool OffsetEndsPline => chkOffsetEndsPline.Checked;
        public string LayerForOffsets => txtLayerForOffsets.Text;

        public FrmBuffer()
        {
            Text = AppModule.Translate("BUFFER", "Buffer");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // With GrowAndShrink the form sizes itself to the panel added below.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            chkDoubleSide.Text = AppModule.Translate("DOUBLE_SIDE", "Both sides");
            chkBufferClossed.Text = AppModule.Translate("BUFFER_CLOSSED", "Closed buffer");
            chkOffsetEndsPline.Text = AppModule.Translate("OFFSET_ENDS_PLINE", "Offset the ends of the polyline");
            txtOffsetWidth.KeyPress += TxtOffsetWidth_KeyPress;
            var btnOk = new Button { Name = "btnOk", Text = AppModule.Translate("ACCEPT", "OK"), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Name = "btnCancel", Text = AppModule.Translate("CANCEL", "Cancel"), DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnOk, btnCancel });
            // A top-down flow stacks the controls in the order they are added, with the button row
            // last.
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.AddRange(new Control[]
            {
                new Label { Text = AppModule.Translate("OFFSET_WIDTH", "Offset width"), AutoSize = true }, txtOffsetWidth,
                chkDoubleSide, chkBufferClossed, chkOffsetEndsPline,
                new Label { Text = AppModule.Translate("LAYER_FOR_OFFSETS", "Layer for the offsets"), AutoSize = true }, txtLayerForOffsets,
                buttons
            });
            Controls.Add(panel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Digits and one decimal separator, which OnlyNumbers adds itself at the end of the text.
        /// </summary>
        private void TxtOffsetWidth_KeyPress(object sender, KeyPressEventArgs e)
        {
            var text = txtOffsetWidth.Text;
            // A true return from OnlyNumbers suppresses the key; the call may also rewrite the
            // text through ref.
            e.Handled = AppModule.OnlyNumbers(e.KeyChar.ToString(), true, ref text);
            // Only a rewritten text is written back. Assigning Text puts the caret at the start,
            // so it is moved to the end for typing to go on after the inserted separator.
            if (text == txtOffsetWidth.Text) return;
            txtOffsetWidth.Text = text;
            txtOffsetWidth.SelectionStart = text.Length;
        }
    }
}
