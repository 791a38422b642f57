using Annotations;

namespace App.Files
{
    internal class FeatureFlags : ILogger
    {
        /// <summary>
        /// These switches are fixed constants that cannot be changed at run time. Only OptionThree
        /// and OptionFour are on: the declaration comes before the imports, which leave out what it
        /// already imports, and a blank line follows the imports.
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

        public bool EmitHeader() => OptionOne;
        public bool BlankLineAfterHeader() => OptionTwo;
        public bool DeclarationFirst() => OptionThree;
        public bool BlankLineAfterImports() => OptionFour;
        public bool EmitConstructors() => OptionFive;
        public bool UseTypeNameInitializers() => OptionFive;
        public bool SkipConstructor() => OptionSix;
        public bool BlankLineAfterDeclaration() => OptionSeven;
        public bool AllowDuplicateProperties() => OptionEight;
        public bool UseFullTypeNames() => OptionNine;
    }
}
