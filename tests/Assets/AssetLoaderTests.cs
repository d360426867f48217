using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Config;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// The asset job as the player starts it: the player's AssetLoader scene, the client's own AssetLoader checking
    /// the versions file and loading the bundles shipped in StreamingAssets, then the login screen (the master
    /// server stand-in on loopback).
    public class AssetLoaderTests : IDisposable
    {
        readonly LoginHarness run = new LoginHarness();
        readonly StringWriter log = new StringWriter();
        readonly TextWriter console = System.Console.Out;
        HttpListener web;

        public AssetLoaderTests()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_VERSION_URL", null);
            Fresh();
            System.Console.SetOut(log);
        }

        public void Dispose()
        {
            System.Console.SetOut(console);
            web?.Close();
            Environment.SetEnvironmentVariable("EVVIDOR_VERSION_URL", null);
            run.Dispose();
            Fresh();
        }

        /// A fresh program's asset statics: no bundles, nothing cached (the harness renews the models likewise).
        static void Fresh()
        {
            ConfigObject.configBundle = null;
            AssetCache.uiBundle = AssetCache.soundBundle = AssetCache.mainBundle = null;
            ((IDictionary)typeof(AssetCache).GetField("_assetCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// The bundles handed on, and Login, where the guest logs in (the login ends before the test does).
        void Loaded()
        {
            Assert.Equal("Login", SceneManager.GetActiveScene().name);
            run.Until(() => Models.player.id != 0, "the guest's login");
            Assert.Equal("config", ConfigObject.configBundle.name);
            Assert.Equal("ui", AssetCache.uiBundle.name);
            Assert.Equal("sound", AssetCache.soundBundle.name);
            Assert.Equal("main", AssetCache.mainBundle.name);
        }

        [Fact]
        public void StartChecksTheShippedVersionsLoadsTheBundlesThenLogin()
        {
            SceneManager.LoadScene("AssetLoader");
            run.Until(() => LoginHarness.Shown("LoginUiew(Clone)/login"), "the login screen");

            Loaded();
            Assert.DoesNotContain("Error", log.ToString());
        }

        [Fact]
        public void AMissingVersionsFileIsLoggedAndAskedForAgain()
        {
            // The versions file from a web server on loopback, missing at first.
            int asked = 0;
            bool missing = true;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            new Thread(() =>
            {
                var versions = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "versions.json"));
                try
                {
                    for (;;)
                    {
                        var context = web.GetContext();
                        Interlocked.Increment(ref asked);
                        if (missing || context.Request.Url.AbsolutePath != "/versions.json") context.Response.StatusCode = 404;
                        else context.Response.OutputStream.Write(versions);
                        context.Response.Close();
                    }
                }
                catch (Exception) { } // the listener closed at the test's end
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("EVVIDOR_VERSION_URL", "http://127.0.0.1:" + port + "/versions.json");

            SceneManager.LoadScene("AssetLoader");
            run.Until(() => log.ToString().Contains("[Version]network error:HTTP/1.1 404"), "the logged error");
            missing = false;
            run.Until(() => LoginHarness.Shown("LoginUiew(Clone)/login"), "the login screen", 15);

            Loaded();
            Assert.Equal(2, asked);
        }
    }
}
