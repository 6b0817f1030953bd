
/*
 * Records which tests and demos were chosen to run, with one boolean per entry, all false at
 * construction, and answers how many are chosen.
 */
namespace UICore.Code
{
    public class TestSelection
    {
        public bool L9GT1;
        public bool L9GT2;
        public bool L9PT;
        public bool L10GT1;
        public bool L10GT2;
        public bool L10PT;
        public bool L10CT;
        public bool L11GT1;
        public bool L11GT2;
        public bool L11PT;
        public bool L11CT;
        public bool L9Demo;
        public bool L10Demo;
        public bool L11Demo;
        public bool interactive;

        public TestSelection()
        {
            L9GT1 = false;
            L9GT2 = false;
            L9PT = false;
            L10GT1 = false;
            L10GT2 = false;
            L10PT = false;
            L10CT = false;
            L11GT1 = false;
            L11GT2 = false;
            L11PT = false;
            L11CT = false;
            L9Demo = false;
            L10Demo = false;
            L11Demo = false;
            interactive = false;
        }

        /// <summary>
        /// True only when exactly one flag is set. For example, L10GT1 alone gives a count of 1 and
        /// returns true, while L10GT1 plus interactive gives 2 and returns false.
        /// </summary>
        public bool IsSingleTest()
        {
            return (SelectedTestCount() == 1);
        }

        public bool IsSomeSelected()
        {
            return (SelectedTestCount() > 0);
        }

        /// <summary>
        /// Counts one for each true flag, interactive included, so the result ranges from 0 to 15.
        /// A new flag field must be added here, or IsSingleTest and IsSomeSelected will not see it.
        /// </summary>
        public int SelectedTestCount()
        {
            int selectedCount = 0;
            selectedCount += L9GT1 ? 1 : 0;
            selectedCount += L9GT2 ? 1 : 0;
            selectedCount += L9PT ? 1 : 0;
            selectedCount += L10GT1 ? 1 : 0;
            selectedCount += L10GT2 ? 1 : 0;
            selectedCount += L10PT ? 1 : 0;
            selectedCount += L10CT ? 1 : 0;
            selectedCount += L11GT1 ? 1 : 0;
            selectedCount += L11GT2 ? 1 : 0;
            selectedCount += L11PT ? 1 : 0;
            selectedCount += L11CT ? 1 : 0;
            selectedCount += L9Demo ? 1 : 0;
            selectedCount += L10Demo ? 1 : 0;
            selectedCount += L11Demo ? 1 : 0;
            selectedCount += interactive ? 1 : 0;
            return selectedCount;
        }
    }
}
