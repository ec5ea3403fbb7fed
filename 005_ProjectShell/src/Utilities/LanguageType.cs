/*
 * Lists the language codes the shell can select, with NotSet as the zero default.
 */
using Project.Shell.Utilities.UpdateConfig;
using System.Resources;

namespace Project.Shell.Utilities
{
    public enum LanguageType
    {
        NotSet, // = 0
        es, //= 1
        it,
        de,
        fr,
        en,
        ja,
        pt,
        ar,
    }
}
