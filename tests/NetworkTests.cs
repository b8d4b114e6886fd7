/*
 * Exercises the Server request builder and its ServerRequest coroutines against the local game
 * server, checking the request line the server records, the parsed answer and the Error text. Run
 * wraps each request in a coroutine on a runner GameObject and advances simulated time until that
 * coroutine ends. It then returns every value passed to the callback, so tests can assert there
 * was exactly one call. Tests set encoding, escaping or signature options on the test's own
 * _server before building a request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalviTra.IxneRia;
using RalviTra.Library.Net;
using UnityEngine;
using Xunit;

public class NetworkTests : ServerTest
{
    private readonly CoroutineRunner _runner;
    /// <summary>
    /// The portal host here is the one the base class redirects to the local server.
    /// </summary>
    private readonly Server _server = new Server(Protocol.Https, "app-portal.example/files/", GetArgsEncoding.Query);

    public NetworkTests()
    {
        _runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
    }

    /// <summary>Waits for the request as a coroutine does and returns how often it called back.</summary>
    private List<T> Run<T>(System.Func<System.Action<T>, ServerRequest<T>> make, out ServerRequest<T> request)
    {
        var answers = new List<T>();
        // The callback appends to answers, so a second call would show up as an extra entry.
        request = make(answers.Add);
        bool done = false;
        _runner.StartCoroutine(Wait(request, () => done = true));
        // Up to ten simulated seconds are allowed. Three more steps then give any late callback
        // time to arrive before answers is counted.
        Assert.True(Host.RunUntil(() => done, 10f));
        Host.Step(3);
        return answers;
    }

    private static IEnumerator Wait(IEnumerator request, System.Action done)
    {
        // Yielding the request resumes this coroutine only after the request enumerator has
        // finished.
        yield return request;
        done();
    }

    [Fact]
    public void QueryRequestEscapesArgumentsAddsTheSignatureAndParsesTheAnswer()
    {
        _server.EscapeUrl = true;
        // The signature function receives the arguments; with two of them it returns sig2, which
        // is sent as secret.
        _server.SignatureCalculation = args => "sig" + args.Count();
        var args = new Dictionary<string, string> { { "id", "a b" }, { "key", "x/y\r\n" } };
        var answers = Run<Json<JsonCheckKey>>(cb => _server.GetRequest("?method=Profiles.checkKey", args, cb), out var request);

        // Escaping turns the space into + and the slash into %2f, and the trailing CR LF does not
        // appear in the recorded line.
        Assert.Contains("GET /files/?method=Profiles.checkKey&id=a+b&key=x%2fy&secret=sig2", Server.Requests);
        var answer = Assert.Single(answers);
        Assert.Same(request.Response, answer);
        Assert.Equal("Profiles.checkKey", answer.meta.endpoint);
        Assert.False(answer.data.valid);
        Assert.Equal("a b", answer.data.id);
        Assert.Null(request.Error);
    }

    [Fact]
    public void PathRequestPutsValuesInThePathAndAnErrorStatusSetsError()
    {
        // Path encoding appends the values in order as path segments, escapes the space as %20 and
        // drops the argument names.
        _server.GetArgsEncoding = GetArgsEncoding.Path;
        var args = new Dictionary<string, string> { { "a", "one" }, { "b", "two words" } };
        var answers = Run<Json<JsonDeactivate>>(cb => _server.GetRequest("check", args, cb), out var request);

        Assert.Contains("GET /files/check/one/two%20words", Server.Requests);
        // A 404 still calls back once, with null. Error holds the full URL, the status code and
        // the status line.
        Assert.Null(Assert.Single(answers));
        Assert.Contains("Server request error https://app-portal.example/files/check/one/two%20words", request.Error);
        Assert.Contains("404", request.Error);
        Assert.Contains("STATUS HTTP/1.1 404 Not Found", request.Error);
    }

    [Fact]
    public void PostRequestSendsItsFormAndNeedsArguments()
    {
        // With null arguments PostRequest builds no request and returns null.
        Assert.Null(_server.PostRequest<Json<JsonDeactivate>>("?method=Profiles.deactivateDevice", null));
        var args = new Dictionary<string, string> { { "hardware_id", "device 1" } };
        var answers = Run<Json<JsonDeactivate>>(cb => _server.PostRequest("?method=Profiles.deactivateDevice", args, cb), out _);

        // The recorded POST shows the form body after a newline, with the space encoded as +.
        Assert.Contains("POST /files/?method=Profiles.deactivateDevice\nhardware_id=device+1", Server.Requests);
        Assert.False(Assert.Single(answers).data.deactivated);
    }

    [Fact]
    public void UploadRequestSendsTheFilePart()
    {
        var file = new Server.FileUploadArguments { ArgumentName = "drawing", Contents = System.Text.Encoding.UTF8.GetBytes("PNGDATA"), ServerFileName = "drawing.png", MimeType = "image/png" };
        Run<Json<JsonDeactivate>>(cb => _server.UploadRequest("upload.php", null, file, cb), out _);

        var received = Assert.Single(Server.Requests);
        Assert.StartsWith("POST /files/upload.php", received);
        Assert.Contains("filename=drawing.png", received);
        Assert.Contains("PNGDATA", received);
    }

    [Fact]
    public void RefusedConnectionAndUnparsableAnswerSetError()
    {
        // Port 1 on loopback refuses the connection, which yields a null answer and an error
        // naming the URL.
        var closed = new Server(Protocol.Http, "127.0.0.1:1/files");
        var refused = Run<Json<JsonDeactivate>>(cb => closed.GetRequest("?method=Profiles.deactivateDevice", null, cb), out var request);
        Assert.Null(Assert.Single(refused));
        Assert.StartsWith("Server request error http://127.0.0.1:1/files/?method=Profiles.deactivateDevice", request.Error);

        // This path answers with a body that is not JSON, so the callback gets null and Error
        // holds the parse message.
        var notJson = Run<Json<JsonDeactivate>>(cb => _server.GetRequest("bundles/episode4", null, cb), out request);
        Assert.Null(Assert.Single(notJson));
        Assert.Equal("Could not parse json response.", request.Error);
    }

    [Fact]
    public void MockRequestAnswersAfterTwoSeconds()
    {
        int calls = 0;
        // The mock contacts no server and answers after two seconds. At 1.9 seconds it is still
        // pending; at 2.1 seconds it is done and has called back once.
        var mock = new MockServerRequest<Json<JsonDeactivate>>(_ => calls++);
        bool done = false;
        _runner.StartCoroutine(Wait(mock, () => done = true));
        Host.Run(1.9f);
        Assert.False(done || mock.IsRequestDone);
        Host.Run(0.2f);
        Assert.True(done && mock.IsRequestDone);
        Assert.Equal(1, calls);
    }
}
