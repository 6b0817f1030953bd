/*
 * Exercises ResultManager.Post against a local ResultServiceHost by pointing the process-wide
 * WebRequest.DefaultWebProxy at it, so every request reaches the host whatever URL it names. Each
 * test builds a scored result with ScoredResult, swaps the proxy, posts, and then checks the run
 * JSON, the stored result or the recorded online-validation error. xUnit makes a fresh instance
 * per test and disposes it afterwards, so the proxy held in m_Proxy is restored after every test.
 * The shared collection keeps these tests from running in parallel with others that touch the same
 * static state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Minotec.BenchmarkUtility;
using ResultService;
using UICore.Code;
using UICore.Code.Error;
using Xunit;

namespace UICore.Tests
{
    /// <summary>
    /// Posts results through the process's proxy setting to the results service stand-in.
    /// </summary>
    [Collection("UICore")]
    public class OnlineValidationTests : IDisposable
    {
        /// <summary>
        /// Read when xUnit constructs the instance, which happens before the test body replaces the
        /// default proxy.
        /// </summary>
        private readonly IWebProxy m_Proxy = WebRequest.DefaultWebProxy;

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = m_Proxy;
        }

        /// <summary>
        /// Gives a manager whose result holds the scores Runs.ScoredIceStorm produces, built with
        /// the shared system info.
        /// </summary>
        private static ResultManager ScoredResult()
        {
            var manager = new ResultManager();
            manager.BuildResult(Runs.ScoredIceStorm(), SystemInfoHolder.SystemInfo, "");
            return manager;
        }

        [Fact]
        public void PostUploadsTheResultAndReadsItsLandingPage()
        {
            // Port 0 is passed, and the test reads the real port back from service.Port instead of
            // fixing one.
            using (var service = new ResultServiceHost(0))
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + service.Port);
                ResultManager manager = ScoredResult();

                // Only the second flag is set; the throwing test below shows that the fourth flag
                // alone does not count as an online feature.
                manager.Post(new OnlineInstructions(ServerChoice.Public, true, false, false));

                string guid = manager.ResultGuid.ToString();
                Assert.Equal("http://www.results.example/result/" + guid, (string)manager.BenchmarkRunJson.landingUri);
                // The host must have stored exactly the string the manager holds as its result.
                Assert.Equal(manager.Result, service.GetResult(guid));
                Assert.Null(manager.LastOnlineValidationError);

                // Looked up again, the result is found at once and nothing is uploaded.
                manager.Post(new OnlineInstructions(ServerChoice.Public, true, false, false));
                Assert.Equal(guid, (string)manager.BenchmarkRunJson.resultUuid);

                // A third lookup answered 200 still gets a connection.
                manager.Post(new OnlineInstructions(ServerChoice.Public, true, false, false));
                Assert.Equal("http://www.results.example/result/" + guid, (string)manager.BenchmarkRunJson.landingUri);
            }
        }

        [Fact]
        public void PostWithoutAnOnlineFeatureThrowsBeforeAnyRequest()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            ResultManager manager = ScoredResult();
            // ThrowsAny leaves the exception type open; only the message is pinned, which shows
            // the check itself failed and not a connection to the proxy.
            Exception e = Assert.ThrowsAny<Exception>(() => manager.Post(new OnlineInstructions(ServerChoice.Public, false, false, true)));
            Assert.Equal("No online features enabled!", e.Message);
            Assert.Null(manager.LastOnlineValidationError);
        }

        [Fact]
        public void UnreachableServiceRecordsANetworkProblem()
        {
            // Binding port 0 and stopping at once yields a loopback port with no listener, so the
            // post cannot connect.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int closedPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + closedPort);
            ResultManager manager = ScoredResult();

            Assert.Throws<WebException>(() => manager.Post(new OnlineInstructions(ServerChoice.Public, true, false, false)));

            Error error = manager.LastOnlineValidationError;
            Assert.Equal("network_problem_to_3dmark_com", error.MessageCodeString);
            Error cleared = null;
            ErrorEventHandler onCleared = e => cleared = e;
            // The handler is detached right after clearing, so the singleton does not keep this
            // test's lambda; Assert.Same then needs the cleared event to carry the very Error
            // instance that Post recorded.
            SimpleErrorHandler.Instance.OnErrorCleared += onCleared;
            SimpleErrorHandler.Instance.ClearErrors(ErrorTopic.OnlineValidation);
            SimpleErrorHandler.Instance.OnErrorCleared -= onCleared;
            Assert.Same(error, cleared);
        }
    }
}
