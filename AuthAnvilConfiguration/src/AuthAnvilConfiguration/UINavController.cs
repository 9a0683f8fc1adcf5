/*
 * Holds the next and previous wizard pages as plain references with no navigation logic. Both stay
 * null until a caller sets them.
 */
namespace AuthAnvilConfiguration
{
    public class UINavController
    {
        #region Variable Declarations
        private Gui.Wizard.WizardPage nextPage;
        private Gui.Wizard.WizardPage previousPage;
        #endregion

        #region Properties
        public Gui.Wizard.WizardPage PreviousPage
        {
            get
            {
                return this.previousPage;
            }
            set
            {
                this.previousPage = value;
            }
        }

        public Gui.Wizard.WizardPage NextPage
        {
            get
            {
                return this.nextPage;
            }
            set
            {
                this.nextPage = value;
            }
        }
        #endregion
    }
}
