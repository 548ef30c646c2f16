using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralvoro.Corel;
using Ralvoro.Inet;
using Ralvoro.Types;
using Xunit;

namespace Ralvoro.Tests
{
    /// <summary>
    /// A socat pty pair: the program's port at Link, the board's end opened here.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        readonly Process socat;
        public readonly string Link = Path.Combine(Path.GetTempPath(), "pty-" + Guid.NewGuid().ToString("N"));
        public readonly FileStream Board, BoardWriter;

        public PtyPair()
        {
            // socat makes two raw pty endpoints without echo and symlinks them at Link and
            // Link.board, so whatever one side writes the other side reads.
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Link} pty,raw,echo=0,link={Link}.board") { UseShellExecute = false });
            // Polls up to 50 times at 100 ms, about five seconds, for both symlinks; if they never
            // appear, the FileStream opens below fail.
            for (int i = 0; i < 50 && !(File.Exists(Link) && File.Exists(Link + ".board")); i++) Thread.Sleep(100);
            // A buffer size of 1 turns off FileStream buffering, so writes reach the pty at once;
            // separate read and write streams on the same end let a read stay pending while the
            // test writes.
            Board = new FileStream(Link + ".board", FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            BoardWriter = new FileStream(Link + ".board", FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        }

        public void Write(string s)
        {
            // Code page 28591 is ISO-8859-1, which maps each char below 256 to one byte and back,
            // so control characters such as \x02 and \x03 pass through unchanged.
            var b = Encoding.GetEncoding(28591).GetBytes(s);
            BoardWriter.Write(b, 0, b.Length);
            BoardWriter.Flush();
        }

        readonly byte[] buffer = new byte[4096];
        /// <summary>
        /// A read still in flight when ReadAvailable gives up is kept here and awaited on the next
        /// call, so bytes it later returns are not lost with a discarded task.
        /// </summary>
        System.Threading.Tasks.Task<int> pending;

        /// <summary>Reads what the program wrote until it has gone quiet for 1.5 seconds.</summary>
        public string ReadAvailable()
        {
            var text = new StringBuilder();
            while (true)
            {
                pending = pending ?? Board.ReadAsync(buffer, 0, buffer.Length);
                if (!pending.Wait(1500)) return text.ToString();
                text.Append(Encoding.GetEncoding(28591).GetString(buffer, 0, pending.Result));
                pending = null;
            }
        }

        public void Dispose()
        {
            if (!socat.HasExited) socat.Kill();
        }
    }

    public class ComManagerTests
    {
        [Fact]
        public void SplitStreamGivesWholeDatagramsAndEmptyButtonFramesAreDropped()
        {
            using (var pty = new PtyPair())
            {
                var got = new List<TSolvatoDatagram>();
                var manager = new TSolvatoComManager();
                manager.OnReceiveDatagram += dg => { lock (got) got.Add(dg); };
                // A path with no pty behind it must make Connect report false before the real link
                // is used.
                manager.PortName = pty.Link + ".missing";
                Assert.False(manager.Connect());
                manager.PortName = pty.Link;
                Assert.True(manager.Connect());
                // Three play-move frames from the start position: Ok in the first button word, no
                // button at all, and Die3 in the second button word.
                string start = BoardDriver.PM(BoardDriver.Start(), TSolvatoButtons.Ok, TSolvatoButtons.None).ToString();
                string idle = BoardDriver.PM(BoardDriver.Start(), TSolvatoButtons.None, TSolvatoButtons.None).ToString();
                string roll = BoardDriver.PM(BoardDriver.Start(), TSolvatoButtons.None, TSolvatoButtons.Die3).ToString();
                // The leading \x03noise is junk before the first frame, which the manager must
                // skip.
                string stream = "\x03noise" + start + idle + roll;
                // Splitting at character 20 with a pause between writes puts the first frame
                // across two reads, so the manager has to join the pieces before parsing.
                pty.Write(stream.Substring(0, 20));
                Thread.Sleep(300);
                pty.Write(stream.Substring(20));
                // Waits up to three seconds for two datagrams, then 300 ms more, so that an
                // unwanted third datagram would still show up in the count.
                for (int i = 0; i < 30 && got.Count < 2; i++) Thread.Sleep(100);
                Thread.Sleep(300);
                manager.Disconnect();
                // Three frames give two datagrams: the idle frame with both button words zero is
                // dropped, and the Ok and Die3 frames come through in order.
                Assert.Equal(2, got.Count);
                var first = (TSolvatoDatagramPM)got[0];
                Assert.Equal((ushort)TSolvatoButtons.Ok, first.T1);
                Assert.Equal(BoardDriver.PM(BoardDriver.Start(), 0, 0).F, first.F);
                Assert.Equal((ushort)TSolvatoButtons.Die3, ((TSolvatoDatagramPM)got[1]).T2);
            }
        }

        [Fact]
        public void CorelListeningOnThePortStartsTheGameAndAnswersTheBoard()
        {
            string dir = Path.Combine(Path.GetTempPath(), "listen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string old = Environment.CurrentDirectory;
            // Runs in a fresh temporary working directory, restored in finally, so the corel
            // starts with an empty folder.
            Environment.CurrentDirectory = dir;
            try
            {
                using (var pty = new PtyPair())
                {
                    var corel = new TSolvatoCorel("");
                    corel.Match.MatchParameters.New();
                    corel.Match.MatchParameters.DiceSet.DiceSetType = TSolvatoDiceSetType.Manual;
                    corel.NewMatch();
                    var posted = new List<TSolvatoDatagram>();
                    corel.OnDatagramPost += dg => posted.Add(dg);
                    corel.StartListenCom(pty.Link);
                    Assert.True(corel.IsListeningPort);
                    // Drains what the corel sends on opening the port, so the next read holds only
                    // the answer to the board's frame.
                    pty.ReadAvailable();
                    pty.Write(BoardDriver.PM(BoardDriver.Start(), TSolvatoButtons.Ok, TSolvatoButtons.None).ToString());
                    string answer = pty.ReadAvailable();
                    corel.StopListenCom();
                    Assert.Equal(1, corel.Match.GameCount);
                    // \x02 opens each frame the corel writes; the reply must carry an LED frame
                    // and display frames for player 2 display 1 and player 1 display 2.
                    Assert.Contains("\x02LED", answer);
                    Assert.Contains("\x02P2D1", answer);
                    Assert.Contains("\x02P1D2", answer);
                    // PlayerId * 10 + DisplayId folds each display into one number (player 1
                    // display 2 gives 12, player 2 display 1 gives 21), so Distinct counts display
                    // rows; two are expected.
                    var rows = posted.OfType<TSolvatoDatagramDISP>().Select(d => d.PlayerId * 10 + d.DisplayId).Distinct();
                    Assert.Equal(2, rows.Count());
                }
            }
            finally { Environment.CurrentDirectory = old; }
        }
    }

    public class NetTranslatorTests
    {
        /// <summary>
        /// Binds to port 0 so the OS picks a free loopback port, reads that port and releases it
        /// for the server to take.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void MatchIsRegisteredAndQueuedMovesGoInKeyOrder()
        {
            int port = FreePort();
            string dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
            // The Python stub is looked up four directories above the test binaries; the test
            // later reads its received.log and the uploaded file from dir.
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/upload_server.py");
            var proc = Process.Start(new ProcessStartInfo("python3", $"\"{server}\" {port} \"{dir}\"") { UseShellExecute = false });
            try
            {
                Thread.Sleep(1000);
                var p = new TSolvatoMatchParameters();
                p.New();
                p.White.Name = "Anna"; p.Black.Name = "Bert";
                var net = new NetTranslator("http://127.0.0.1:" + port, "club", "secret");
                net.AddMatch(p);
                // Moves are queued out of order, game 2 before game 1 and move 1 before move 0, so
                // the translator must sort them by key.
                net.AddMove(p.MatchGuid, 2, 0, new[] { ";set[g2]" });
                net.AddMove(p.MatchGuid, 1, 1, new[] { ";B[42ccae]", ";W[double]" }, "01:B(2,4) 8/4;6/4");
                net.AddMove(p.MatchGuid, 1, 0, new[] { ";set[g1]" });
                net.AddMatchFile(p.MatchGuid, "SGF", "(;FF[4])");
                net.Start();
                string log = Path.Combine(dir, "received.log");
                // Waits up to ten seconds for the g2 move, which has the highest key and so should
                // be logged last.
                for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("g2")); i++) Thread.Sleep(100);
                net.Stop();
                // Keeps move requests only, leaving out the last-key queries sent with move_key
                // 00.
                var moves = File.ReadAllLines(log).Where(l => l.Contains("\"move\"") && !l.Contains("\"move_key\": \"00\"")).ToArray();
                Assert.Contains("\"command\": \"match\"", File.ReadAllText(log));
                // Three calls are expected to give four move lines, the two-string call giving
                // two; keys read as game then a four-digit move index, e.g. game 1 move 1 is
                // 10001.
                Assert.Equal(4, moves.Length);
                Assert.Contains("\"move_key\": \"10000\"", moves[0]);
                Assert.Contains("\"move_key\": \"10001\"", moves[1]);
                Assert.Contains("01:B(2,4)", moves[1]);
                Assert.Contains("double", moves[2]);
                Assert.Contains("\"move_key\": \"20000\"", moves[3]);
                // The SGF text must be stored under the match GUID with the format as its
                // extension.
                Assert.Equal("(;FF[4])", File.ReadAllText(Path.Combine(dir, p.MatchGuid + ".SGF")));
            }
            finally { proc.Kill(); }
        }

        /// <summary>
        /// A server that answers the last-key question, a move and an upload with an error once
        /// each, then as the upload server does.
        /// </summary>
        [Fact]
        public void RequestsThatFailAreSentAgainOnTheNextPass()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var received = new List<string>();
            var failed = new HashSet<string>();
            // The server runs on a background thread; listener.Stop in finally makes GetContext
            // throw, and the empty catch ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // Requests are sorted by URL and form body: upload.php is an upload,
                        // move_key=00 the last-key query, command=move a move, and anything else
                        // the match registration.
                        string kind = context.Request.Url.AbsolutePath.EndsWith("upload.php") ? "upload" : body.Contains("move_key=00") ? "key" : body.Contains("command=move") ? "move" : "match";
                        byte[] answer = new byte[0];
                        // HashSet.Add is true only the first time, so the first request of every
                        // kind except match gets status 500 and is not recorded.
                        if (kind != "match" && failed.Add(kind)) context.Response.StatusCode = 500;
                        else
                        {
                            lock (received) received.Add(kind + " " + body);
                            // Match registration is answered with ID 1, and every other kind with
                            // LAST_MOVE 0.
                            answer = Encoding.UTF8.GetBytes(string.Format("<?xml version=\"1.0\"?><RESPONSE><{0} status=\"OK\" value=\"{1}\"/></RESPONSE>", kind == "match" ? "ID" : "LAST_MOVE", kind == "match" ? "1" : "0"));
                        }
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                var p = new TSolvatoMatchParameters();
                p.New();
                var net = new NetTranslator("http://127.0.0.1:" + port, "club", "secret");
                net.AddMatch(p);
                net.AddMove(p.MatchGuid, 1, 0, new[] { ";set[g1]" });
                net.AddMatchFile(p.MatchGuid, "SGF", "(;FF[4])");
                net.Start();
                Func<string, bool> got = s => { lock (received) return received.Any(r => r.StartsWith(s)); };
                for (int i = 0; i < 150 && !(got("move") && got("upload")); i++) Thread.Sleep(100);
                net.Stop();
                Assert.True(got("key"));
                // The move carries match_id 1 from the ID reply, with ;set[g1] form-encoded as
                // %3Bset%5Bg1%5D.
                Assert.True(got("move command=move&match_id=1&move_str=%3Bset%5Bg1%5D"));
                Assert.True(got("upload FORMAT[SGF]"));
            }
            finally { listener.Stop(); }
        }
    }
    public class ComPortTests
    {
        [Fact]
        public void PosReadsThePressedPointsOfAPlayMoveDatagram()
        {
            var com = new Ralvoro.ComPort.TSolvatoComPort();
            var pm = new TSolvatoDatagramPM { T1 = (ushort)TSolvatoButtons.Ok, T2 = (ushort)TSolvatoButtons.Die3 };
            // F[2] = 5 sets bits 0 and 2, so Pos(2, 0) and Pos(2, 2) hold while Pos(2, 1) does
            // not; 1 << 10 sets bit 10 of F[12].
            pm.F[2] = 5;
            pm.F[12] = 1 << 10;
            com.DoOnRecieveDatagram(pm);
            Assert.True(com.Pos(2, 0));
            Assert.False(com.Pos(2, 1));
            Assert.True(com.Pos(2, 2));
            Assert.True(com.Pos(12, 10));
            // Pos(13, 0) is false because F[13] stays zero, and Pos(2, 11) because bit 11 of 5 is
            // clear.
            Assert.False(com.Pos(13, 0));
            Assert.False(com.Pos(2, 11));
            Assert.Equal((int)TSolvatoButtons.Die3, com.Player2.Mask);
            // A datagram other than a play move leaves the stored points unchanged.
            com.DoOnRecieveDatagram(new TSolvatoDatagramLED());
            Assert.True(com.Pos(2, 0));
        }
    }
}
