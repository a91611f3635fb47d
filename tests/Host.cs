/*
 * Plays the hosting page and its web server: serves a presentation's four files from 127.0.0.1 on
 * a free port (a null file is missing), loads them through DataLoader and captures the alerts that
 * reach standard error while it loads. Tests run one at a time, as the alerts and the page
 * address are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Browser;
using PresentationLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PresentationLibrary.Tests
{
    /// <summary>
    /// Static results of the last Serve or Load, which tests read after the call returns.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// The served base address with a trailing slash. Tests build their expected URIs from it.
        /// </summary>
        public static string Site;
        /// <summary>
        /// Whatever reached standard error during the last load; an empty string when nothing
        /// alerted.
        /// </summary>
        public static string Alerts;
        /// <summary>
        /// The number of PresentationReady raises in the last load. Tests expect exactly 1.
        /// </summary>
        public static int Fired;

        public static PresentationReadyEventArgs Serve(string toc, string captions, string resources, string config)
        {
            // Keys are request paths. A null value is kept on purpose so that the path is answered
            // with 404, like a missing file.
            Dictionary<string, string> files = new Dictionary<string, string>();
            files["/data/TOC.xml"] = toc;
            files["/data/captions.xml"] = captions;
            files["/data/resources.xml"] = resources;
            files["/data/Config.xml"] = config;

            // Binding port 0 makes the OS pick a free port. The listener is stopped again so that
            // HttpListener can use that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(site);
            server.Start();
            // The server loop runs on a pool thread. GetContext throws once server.Close is
            // called, which ends the loop through the catch.
            Task.Run(delegate
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = server.GetContext();
                        string body;
                        // Only exact path matches with a non-null body are served; everything else
                        // returns 404.
                        if (files.TryGetValue(context.Request.Url.AbsolutePath, out body) && body != null)
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(body);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        }
                        else
                            context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            });
            try
            {
                return Load(site, DataLoaderStartupType.Http);
            }
            finally
            {
                // Closes the listener whether Load returned or failed its assertion.
                server.Close();
            }
        }

        public static PresentationReadyEventArgs Load(string site, DataLoaderStartupType startupType)
        {
            Site = site;
            // The page lives under player/, so bare resource names resolve to site +
            // "player/resources/".
            HtmlPage.Document.DocumentUri = new Uri(site + "player/index.html");
            TextWriter console = Console.Error;
            StringWriter alerts = new StringWriter();
            // HtmlWindow.Alert writes to Console.Error, so swapping the writer captures every
            // alert raised during this load.
            Console.SetError(alerts);
            PresentationReadyEventArgs loaded = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Fired = 0;
            DataLoader loader = new DataLoader(site + "media/", site + "data/", "Config.xml", "TOC.xml",
                "captions.xml", "resources.xml", startupType);
            loader.PresentationReady += delegate(object sender, PresentationReadyEventArgs e)
            {
                loaded = e;
                // Interlocked is used because the handler may run on a loader thread rather than
                // the test thread.
                Interlocked.Increment(ref Fired);
                ready.Set();
            };
            try
            {
                loader.BeginGetPresentation();
                // Fails the test after 10 seconds instead of hanging when the event is never
                // raised.
                Assert.True(ready.Wait(10000), "PresentationReady was not raised");
                return loaded;
            }
            finally
            {
                // The finally restores the real standard error and records the alerts even when
                // the wait assertion fails.
                Console.SetError(console);
                Alerts = alerts.ToString();
            }
        }
    }
}
