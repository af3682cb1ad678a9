/*
 * Dialog for editing a description text. Setting Description also fills the text box, and the
 * field takes the edited text only when OK is clicked, so Cancel keeps the previous value.
 */
using System;
using System.Windows.Forms;

namespace torneTec.MeasurementConfiguration.Manager
{
  public partial class DescriptionForm : Form
  {
    private string description = string.Empty;

    public DescriptionForm()
    {
      this.InitializeComponent();
      this.textBoxDescription.Text = this.description;
    }

    public string Description
    {
      get => this.description;
      set
      {
        this.description = value;
        this.textBoxDescription.Text = this.description;
      }
    }

    private void OnButtonOkClick(object sender, EventArgs e) => this.description = this.textBoxDescription.Text;
  }
}
