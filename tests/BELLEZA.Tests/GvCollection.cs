using Xunit;

namespace BELLEZA.Tests
{
    /// <summary>
    /// Tests, die gv.Stammdaten / gv.Prot setzen, laufen nacheinander.
    /// </summary>
    [CollectionDefinition("gv", DisableParallelization = true)]
    public class GvCollection { }
}
