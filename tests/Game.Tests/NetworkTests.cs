/*
 * Runs the WWWManager singleton against a real HTTP server on loopback and checks the callbacks,
 * manager state and raw requests that result. A background thread in Loopback answers each request
 * with JSON chosen by the first path segment and logs it. Recorder implements both delegate
 * interfaces and keeps callbacks in arrival order. Each test sets serverURL to the server's base
 * address, queues operations, then pumps frames with EngineLoop.Run before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// WWWManager and its operations over real HTTP, against a server on loopback that each test starts.
/// </summary>
public class NetworkTests : IDisposable
{
    /// <summary>Answers each request with the JSON the test gives for its API name, and records the requests.</summary>
    private sealed class Loopback : IDisposable
    {
        /// <summary>
        /// HttpListener serves on the base address; Dispose closes it to stop the serving thread.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        /// <summary>
        /// Written on the server thread and read by the test, so writes take a lock on the list
        /// itself.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// Public and settable; the test can change answers while the server runs, as the retry
        /// test does through a captured variable.
        /// </summary>
        public Func<string, string> Answer;
        public readonly string BaseUrl;

        public Loopback(Func<string, string> answer)
        {
            Answer = answer;
            // Binding to port 0 makes the system pick a free port. The probe is stopped so
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end in a slash, and the trailing slash also lets
            // operations append the API name directly.
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // A background thread does not keep the test process alive after the run.
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, and returning here ends the
                // loop.
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // RawUrl keeps the path and any query, so a GET is logged as, for example,
                // "getUserData/<version>/42/s42/0".
                string path = ctx.Request.RawUrl.TrimStart('/');
                // Each entry is "METHOD path", followed by the body when there is one. This lets
                // the POST form fields be checked by prefix.
                lock (Requests) Requests.Add(ctx.Request.HttpMethod + " " + path + (body.Length > 0 ? " " + body : ""));
                // Only the first segment reaches Answer, so "getUserData/…/42/s42/0" is answered
                // as "getUserData".
                byte[] bytes = Encoding.UTF8.GetBytes(Answer(path.Split('/')[0]));
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }

    /// <summary>The caller's side: records the callbacks in the order they come.</summary>
    private sealed class Recorder : WWWOperationDelegate, WWWManagerDelegate
    {
        public readonly List<string> Calls = new List<string>();
        public readonly List<(WWW_RESULT, WWW_ERROR_CODE)> Completes = new List<(WWW_RESULT, WWW_ERROR_CODE)>();
        public LoadUserModel User;

        /// <summary>
        /// WWWSuccess receives both the operation and whenEnd.
        /// </summary>
        public void WWWSuccess(WWWOperation op, Action whenEnd)
        {
            Calls.Add("success " + op.GetType().Name);
            // When GetVals gives null, the user data from an earlier success is kept.
            User = op.GetVals<LoadUserModel>() ?? User;
            // Calls whenEnd synchronously, before this callback returns.
            whenEnd();
        }

        public void WWWFailed(WWWOperation op) { Calls.Add("failed " + op.GetType().Name + " " + op.ErrorCode); }
        public void WWWCancel(WWWOperation op) { Calls.Add("cancel " + op.GetType().Name); }
        public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
        {
            Calls.Add("complete");
            Completes.Add((rCode, errorCode));
        }
    }

    public NetworkTests()
    {
        // Reset runs both before and after each test, because xUnit builds one instance per test
        // and calls Dispose after it.
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    /// <summary>
    /// The "rt" of 7 is asserted as manager.Rt, and uid 42 with sid "s42" must reappear in the
    /// later GET path. Every other API gets user data.
    /// </summary>
    private static string LoginAnswer(string api)
    {
        switch (api)
        {
        case "getReturnTitleVersion": return "{\"code\":0,\"c\":\"\",\"rt\":7}";
        case "login": return "{\"code\":0,\"vals\":{\"uid\":42,\"sid\":\"s42\",\"time\":\"2020-01-02 03:04:05\",\"tutorial\":9999}}";
        default: return "{\"code\":0,\"vals\":{\"name\":\"Alice\",\"lv\":12,\"coin\":300}}";
        }
    }

    [Fact]
    public void LoginThenUserDataGoOverHttpWithTheSession()
    {
        using (var server = new Loopback(LoginAnswer))
        {
            WWWManager manager = WWWManager.Instance;
            manager.serverURL = server.BaseUrl;
            var rec = new Recorder();

            // Per the asserts, login posts getReturnTitleVersion and then login. It reports only
            // "complete", with no WWWSuccess.
            manager.StartLogin(rec);
            // Ten frames are expected to cover the whole HTTP exchange.
            EngineLoop.Run(10);
            manager.SetOperation(WWWManager.GetOperation<WWWUserOperation>(rec, rec));
            manager.StartOperations(rec);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "complete", "success WWWUserOperation", "complete" }, rec.Calls);
            Assert.All(rec.Completes, c => Assert.Equal((WWW_RESULT.Success, WWW_ERROR_CODE.Normal), c));
            Assert.Equal(42, manager.Uid);
            Assert.Equal(7, manager.Rt);
            // The server's clock from login, advanced by the frames run since.
            Assert.InRange(manager.Now, new DateTime(2020, 1, 2, 3, 4, 5), new DateTime(2020, 1, 2, 3, 4, 6));
            Assert.StartsWith("POST getReturnTitleVersion otype=", server.Requests[0]);
            Assert.StartsWith("POST login otype=", server.Requests[1]);
            // The GET path carries the client version, uid and session id from login, followed by
            // "0".
            Assert.Equal("GET getUserData/" + BuildManager.Instance.ClientVersion + "/42/s42/0", server.Requests[2]);
            Assert.Equal("Alice", rec.User.name);
            Assert.Equal(12, rec.User.lv);
            Assert.Equal(300, rec.User.coin);
            // An empty pool and IsLoading false show nothing is left pending after success.
            Assert.Equal(0, manager.PoolCount);
            Assert.False(manager.IsLoading);
        }
    }

    [Fact]
    public void AnErrorCodeReachesWWWFailedAndCompleteAndRetrySendsTheOperationAgain()
    {
        // The server's code must map to LimitFreezeUserData, and its unfreezedAt string must be
        // parsed into manager.UnfreezedAt.
        string userAnswer = "{\"code\":20010006,\"unfreezedAt\":\"2030-05-06 07:08:09\"}";
        using (var server = new Loopback(api => userAnswer))
        {
            WWWManager manager = WWWManager.Instance;
            manager.serverURL = server.BaseUrl;
            var rec = new Recorder();

            manager.SetOperation(WWWManager.GetOperation<WWWUserOperation>(rec, rec));
            manager.StartOperations(rec);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "failed WWWUserOperation LimitFreezeUserData", "complete" }, rec.Calls);
            Assert.Equal((WWW_RESULT.Failed, WWW_ERROR_CODE.LimitFreezeUserData), rec.Completes[0]);
            Assert.True(WWWManager.IsFatalError(WWW_ERROR_CODE.LimitFreezeUserData));
            Assert.Equal(new DateTime(2030, 5, 6, 7, 8, 9), manager.UnfreezedAt);
            // The failed operation stays pooled, which is what Retry resends.
            Assert.Equal(1, manager.PoolCount);

            rec.Calls.Clear();
            rec.Completes.Clear();
            // The lambda reads userAnswer at each request, so the retry gets this success body.
            userAnswer = "{\"code\":0,\"vals\":{\"name\":\"Bob\",\"lv\":3}}";
            manager.Retry(rec);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "success WWWUserOperation", "complete" }, rec.Calls);
            Assert.Equal((WWW_RESULT.Success, WWW_ERROR_CODE.Normal), rec.Completes[0]);
            Assert.Equal(2, server.Requests.Count);
            // The retried request is identical to the first, including method, path and body.
            Assert.Equal(server.Requests[0], server.Requests[1]);
            Assert.Equal("Bob", rec.User.name);
            Assert.Equal(0, manager.PoolCount);
        }
    }

    [Fact]
    public void CancellingThePollsLeavesTheRestOfTheBatchRunning()
    {
        // As when an operation's Routine pauses the multiplayer polls (MpManager.PauseTimeCounts).
        using (var server = new Loopback(api => "{\"code\":0,\"vals\":{\"name\":\"Carol\"}}"))
        {
            WWWManager manager = WWWManager.Instance;
            manager.serverURL = server.BaseUrl;
            var rec = new Recorder();
            var poller = new Recorder();

            manager.SetOperation(WWWManager.GetOperation<WWWUserOperation>(rec, rec));
            manager.StartOperations(rec);
            // The poll joins the same batch but reports to its own Recorder, so its callbacks can
            // be told apart.
            manager.AddOperation(WWWManager.GetOperation<WWWMpLobbyStatusOperation>(poller, poller));
            manager.StartOperations(poller);
            // False because the user operation in the batch is not cancelable.
            Assert.False(manager.AreAllCancelableOperations());
            // Per the asserts, only the poll is cancelled, getting WWWCancel and then Complete
            // with Cancel. The user operation still succeeds.
            manager.CancelOperations(true);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "cancel WWWMpLobbyStatusOperation", "complete" }, poller.Calls);
            Assert.Equal((WWW_RESULT.Cancel, WWW_ERROR_CODE.Normal), poller.Completes[0]);
            Assert.Equal(new[] { "success WWWUserOperation", "complete" }, rec.Calls);
            Assert.Equal((WWW_RESULT.Success, WWW_ERROR_CODE.Normal), rec.Completes[0]);
            // Only one request is seen, so the cancelled poll never reached the server.
            Assert.Single(server.Requests);
        }
    }
}
