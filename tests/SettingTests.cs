/*
 * Checks that settings survive a save and a read of SettingInfo.xml in the program's folder. It
 * also checks the defaults read when that file is missing and the values PlayPicSpeed stores. The
 * assembly attribute in this file turns off parallel runs for every test in the assembly. That
 * keeps these file tests and the shared display tests from running at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ViceController.Tests
{
    public class SettingTests
    {
        [Fact]
        public void SavedSettingsComeBackWithBothLists()
        {
            SettingInfo saved = new SettingInfo();
            saved.IsUseVice = true;
            saved.IsFullScreenPlay = true;
            saved.IsUseItemPic = true;
            saved.IsShowItemList = false;
            saved.PlayPicSpeed = 3m;
            saved.ItemPicPath = "/pics";
            saved.ItemPicFormat = ".PNG";
            saved.QRCodePath = "/pics/qr.png";
            saved.LogoPath = "/pics/logo.png";
            saved.WelcomeMsg = "Welcome";
            // Both lists are checked on their own because the reader fills them from the file
            // separately from the rest of the settings.
            saved.PlayFileList = new List<string> { "/media/a.mp4", "/media/b.jpg" };
            saved.AdvertList = new List<string> { "/ads/1.jpg" };

            ViceManager viceManager = ViceManager.GetViceManager();
            Assert.True(viceManager.SaveSettingInfo(saved));
            SettingInfo read = viceManager.ReadSettingInfo();

            Assert.True(read.IsUseVice);
            Assert.True(read.IsFullScreenPlay);
            Assert.True(read.IsUseItemPic);
            Assert.False(read.IsShowItemList);
            Assert.Equal(3m, read.PlayPicSpeed);
            Assert.Equal("/pics", read.ItemPicPath);
            Assert.Equal(".PNG", read.ItemPicFormat);
            Assert.Equal("/pics/qr.png", read.QRCodePath);
            Assert.Equal("/pics/logo.png", read.LogoPath);
            Assert.Equal("Welcome", read.WelcomeMsg);
            Assert.Equal(new List<string> { "/media/a.mp4", "/media/b.jpg" }, read.PlayFileList);
            Assert.Equal(new List<string> { "/ads/1.jpg" }, read.AdvertList);
        }

        [Fact]
        public void WithoutAFileTheDefaultsAreRead()
        {
            // With the file gone, Read has nothing to load and returns a new SettingInfo with its
            // defaults.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SettingInfo.xml"));

            SettingInfo read = ViceManager.GetViceManager().ReadSettingInfo();

            Assert.False(read.IsUseVice);
            // Unlike the other flags, the item list is shown by default.
            Assert.True(read.IsShowItemList);
            Assert.Equal(1.5m, read.PlayPicSpeed);
            Assert.Equal(".JPG", read.ItemPicFormat);
            Assert.Equal("欢迎光临本店！", read.WelcomeMsg);
            Assert.Empty(read.PlayFileList);
        }

        [Fact]
        public void PlayPicSpeedRoundsUpToHalfSteps()
        {
            SettingInfo settingInfo = new SettingInfo();
            settingInfo.PlayPicSpeed = 1.2m;
            // 1.2 is stored as 1.5.
            Assert.Equal(1.5m, settingInfo.PlayPicSpeed);
            settingInfo.PlayPicSpeed = 1.01m;
            // 1.01 is stored as 1.0, and so is 0.5 below it.
            Assert.Equal(1.0m, settingInfo.PlayPicSpeed);
            settingInfo.PlayPicSpeed = 0.5m;
            Assert.Equal(1.0m, settingInfo.PlayPicSpeed);
        }
    }
}
