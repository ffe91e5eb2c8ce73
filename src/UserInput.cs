using System.Drawing;
using System.Windows.Forms;
using ZennoVikLibrary;

namespace ZennoVik
{
    /// <summary>
    /// Asks the user for a text; Enter takes it, Esc leaves it empty.
    /// </summary>
    public class UserInput : Form
    {
        /// <summary>
        /// Loads UserInput for the given kind of input.
        /// </summary>
        public UserInput(Utilities.InputTypes inputType)
        {
            InitializeComponent();
            if (inputType == Utilities.InputTypes.Search)
            {
                lblQuestion.Text = "Suchen nach:";
            }
        }

        /// <summary>
        /// The text the user entered with Enter, else empty.
        /// </summary>
        public string ValidatedUserInput { get; private set; } = string.Empty;

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.txtInput = new TextBox();
            this.lblQuestion.Dock = DockStyle.Top;
            this.txtInput.BackColor = Color.Black;
            this.txtInput.Dock = DockStyle.Top;
            this.txtInput.ForeColor = Color.Silver;
            this.txtInput.KeyDown += new KeyEventHandler(this.txtInput_KeyDown);
            this.ClientSize = new Size(500, 70);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.lblQuestion);
            Tools.StyleWindow(this);
            this.Text = "ZennoVik";
        }

        private void txtInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ValidatedUserInput = txtInput.Text;
                this.Close();
            }
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private Label lblQuestion;
        private TextBox txtInput;
    }
}
