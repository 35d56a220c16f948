using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handset;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrito.Mobile.Afvalapp.Tests
{
    /// <summary>The back end on a free loopback port and the phone on a fresh data folder.</summary>
    public sealed class Session : IDisposable
    {
        readonly WebApplication _server;
        readonly string _data = Path.Combine(Path.GetTempPath(), "torrito-test-" + Guid.NewGuid().ToString("N"));
        PhoneApp _phone;

        public Session()
        {
            _server = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _server.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("TORRITO_API_URL", _server.Urls.First());
            BackEnd = _server.Services.GetRequiredService<BackEnd>();
        }

        public BackEnd BackEnd { get; }

        /// <summary>How the phone shows a page's title.</summary>
        public static string Title(string title) => "== " + title + " ==";

        public string ApiUrl => _server.Urls.First();

        /// <summary>The phone's data folder, where the app keeps its settings.</summary>
        public string DataFolder => _data;

        public string Screen => _phone.Screen;

        /// <summary>Starts the app, as a fresh process each time; the data folder stays.</summary>
        public string Launch(Dictionary<string, string> settings = null)
        {
            _phone?.Dispose();
            settings = new Dictionary<string, string>(settings ?? new Dictionary<string, string>()) { ["data"] = _data };
            _phone = PhoneApp.Launch(settings);
            Assert.DoesNotContain("! crash", _phone.Screen);
            return _phone.Screen;
        }

        /// <summary>Sends one command; an app crash on the main thread fails the test.</summary>
        public string Send(string command)
        {
            var screen = _phone.Send(command);
            Assert.DoesNotContain("! crash", screen);
            return screen;
        }

        /// <summary>Runs the commands one after the other and gives the last screen.</summary>
        public string Send(params string[] commands) => commands.Aggregate("", (_, command) => Send(command));

        /// <summary>Starts the app and completes the first-start settings for the address.</summary>
        public string SetUp(string postcode = "6411AB", string houseNumber = "12", string card = null, string addition = null)
        {
            Launch();
            Send("type 1 " + postcode, "type 2 " + houseNumber);
            if (addition != null)
                Send("tap " + Resx.AppResources.Addition, "tap " + addition);
            if (card != null)
                Send("type 3 " + card);
            return Send("toggle 1", "tap Opslaan");
        }

        /// <summary>The back end goes down.</summary>
        public void StopServer() => _server.StopAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            _phone?.Dispose();
            _server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(_data, true);
        }
    }
}
