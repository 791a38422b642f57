using Annotations;

namespace App.Files
{
    internal class FeatureFlags : ILogger
    {
        /// <summary>
        /// These switches are fixed constants that cannot be changed at run time. Only OptionThree
        /// and OptionFour are on.
        /// </summary>
        public bool OptionOne                          => false;
        public bool OptionTwo                          => false;
        public bool OptionThree                        => true;
        public bool OptionFour                         => true;
        public bool OptionFive                         => false;
        public bool OptionSix                          => false;
        public bool OptionSeven                        => false;
        public bool OptionEight                        => false;
        public bool OptionNine                         => false;
    }
}
