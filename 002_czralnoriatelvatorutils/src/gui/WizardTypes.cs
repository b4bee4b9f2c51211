using System;
using System.ComponentModel;

namespace cz.ralnoria.telvator.utils.gui {
    /// <summary>
    /// Buttons a wizard page offers; Finish or FinishDisabled shows Finish in place of Next.
    /// </summary>
    [Flags]
    public enum WizardButtons {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4,
        FinishDisabled = 8,
        CancelDisabled = 16
    }

    /// <summary>
    /// Page change; newPage is the Name of the page to go to, which handlers may rewrite.
    /// </summary>
    public class WizardPageEventArgs : CancelEventArgs {
        public string newPage;
    }

    public delegate void WizardPageEventHandler(object sender, WizardPageEventArgs e);

    /// <summary>
    /// Sent to every page when the wizard closes; a page that sets wait must call hidingDone later.
    /// </summary>
    public class WizardDoneEventArgs : EventArgs {
        public bool wait;
    }

    public delegate void WizardDoneEventHandler(object sender, WizardDoneEventArgs e);
}
