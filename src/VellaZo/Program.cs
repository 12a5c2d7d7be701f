namespace VellaZo {
    using System;
    using System.Windows.Forms;

    static class Program {
        /// <summary>
        /// Silent mode (/qn or /quiet with ticket=) runs inside the constructor and leaves
        /// WizardFrame.frame unset; otherwise the wizard is shown.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            WizardFrame wizard = new WizardFrame(args);
            if (WizardFrame.frame == wizard) {
                Application.Run(wizard);
            }
        }
    }
}
