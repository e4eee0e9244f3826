using System;

using System.Windows.Forms;

namespace OCSCM.PL
{
    public partial class Configurations : Form
    {
       

        public Configurations()
        {
            InitializeComponent();
        }

        private void Configurations_Load(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
           



        }

        private void button3_Click(object sender, EventArgs e)
        {
           
        }
        
    }
}
