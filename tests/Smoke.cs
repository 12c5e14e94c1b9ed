using Xunit;
public class Smoke { [Fact] public void Zip() { Assert.Equal("abc", Corelib.ZipHelper.Decompress(Corelib.ZipHelper.Compress("abc"))); } }
