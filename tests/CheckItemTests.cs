/*
 * Tests the custom, info and registry check items against the real current-user registry. Each
 * test starts without the test key because Dispose deletes it.
 */
using System;
using Microsoft.Win32;
using VeltaNo;
using Xunit;

namespace VeltaNo.Tests
{
    public class CheckItemTests : IDisposable
    {
        const string TestKey = @"HKCU\Software\VeltaNoTests\Value";

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards; the false
        /// argument lets a missing key pass without an exception.
        /// </summary>
        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\VeltaNoTests", false);
        }

        [Fact]
        public void CustomItemReturnsCheckerResultAndFixRunsFixer()
        {
            bool fixerRan = false;
            // The checker reports fixerRan, so it fails until Fix runs the lambda that sets it to
            // true, while Value stays 42.
            var item = new CustomCheckItem("custom", () => new CheckResult(fixerRan, 42), FixMode.UserModeFix, () => fixerRan = true);

            Assert.Equal(CheckSuccess.Fail, item.Check().Success);
            Assert.Equal(42, item.Check().Value);
            item.Fix();
            Assert.Equal(CheckSuccess.Success, item.Check().Success);
        }

        [Fact]
        public void InfoItemReturnsInfoOnlyWithValue()
        {
            CheckResult result = new InfoCheckItem("info", () => "v1").Check();

            Assert.Equal(CheckSuccess.InfoOnly, result.Success);
            Assert.Equal("v1", result.Value);
        }

        [Fact]
        public void RegistryItemFixesFailingValue()
        {
            // The value is absent at the start, so "ok".Equals fails until Fix stores "ok".
            var item = new RegistryCheckItem("reg", TestKey, v => "ok".Equals(v), v => "ok");

            Assert.Equal(CheckSuccess.Fail, item.Check().Success);
            item.Fix();
            CheckResult result = item.Check();
            Assert.Equal(CheckSuccess.Success, result.Success);
            Assert.Equal("ok", result.Value);
        }

        [Fact]
        public void RegistryItemFixLeavesPassingValue()
        {
            // The value is written under the full hive name, while the item uses the HKCU short
            // form for the same key.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\VeltaNoTests", "Value", "good");
            // The fixer throws, so this test passes only if Fix leaves a passing value alone.
            var item = new RegistryCheckItem("reg", TestKey, v => "good".Equals(v), v => { throw new InvalidOperationException(); });

            item.Fix();
            Assert.Equal("good", item.Check().Value);
        }

        [Fact]
        public void RegistryItemFixModeFollowsFixerAndHive()
        {
            Assert.Equal(FixMode.CannotFix, new RegistryCheckItem("a", TestKey, v => true).FixMode);
            Assert.Equal(FixMode.UserModeFix, new RegistryCheckItem("b", TestKey, v => true, v => v).FixMode);
            // A writable hive gives UserModeFix, while HKEY_LOCAL_MACHINE needs AdminModeFix.
            Assert.Equal(FixMode.AdminModeFix, new RegistryCheckItem("c", @"HKEY_LOCAL_MACHINE\Software\X\Value", v => true, v => v).FixMode);
        }

        [Fact]
        public void RegistryItemRejectsBadKeys()
        {
            // Assert.Throws<Exception> requires exactly System.Exception, not a subclass; one key
            // lacks a value part and the other names an unsupported hive.
            Assert.Throws<Exception>(() => new RegistryCheckItem("a", "HKCU", v => true));
            Assert.Throws<Exception>(() => new RegistryCheckItem("b", @"HKCR\Software\Value", v => true));
        }
    }
}
