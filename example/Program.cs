// The start: runs the backend stand-in on a loopback address (the setting MYZALVALIN_BACKEND, by
// default a free port on 127.0.0.1), points the app at it, starts the phone with the app's
// MainLauncher activity and hands the phone's command loop stdin and stdout.
using System;
using CydeRio.Core;
using CydeRio.Stub;
using StandIn.Device;

var server = StubServer.Start(Environment.GetEnvironmentVariable("MYZALVALIN_BACKEND") ?? "http://127.0.0.1:0");
Config.APP_API_LOCATION = Config.APP_API_ROOT = Config.APP_TRACKING_LOCATION = StubServer.Address(server);
Console.WriteLine("Backend stand-in at " + Config.APP_API_LOCATION + "; type help for the phone's commands.");
Phone.Current.Start(typeof(BrateLin.ProjectMainActivity).Assembly);
Phone.Current.Run(Console.In, Console.Out);
server.StopAsync().GetAwaiter().GetResult();
