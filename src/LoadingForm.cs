/*
 * A fixed, screen-centred dialog whose public progress bar and percentage label callers update.
 */
using System.Windows.Forms;

namespace Ventilations_rapport
{
    public partial class LoadingForm : Form
    {
        public LoadingForm()
        {
            InitializeComponent();
        }
    }
}
