using Xunit;
namespace zenlera.Vending.Tests { public class SmokeTests { [Fact] public void Runs() { Assert.True(true); } } }
