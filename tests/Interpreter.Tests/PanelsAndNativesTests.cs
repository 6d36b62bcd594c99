/*
 * Both the pixel-panel and the 3D-panel listener record each callback as a short text line in
 * calls, so tests can compare the exact order of drawing operations. updated is set by the pixel
 * update and by the 3D title change, which lets a test wait until the program has drawn. id keeps
 * the opened pixel panel so simulated clicks and keys go back to it. The natives test only
 * compares the interpreter's printed output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Services;
using Interpreter.Execution;
using Interpreter.Gui.PixelPanels;
using Interpreter.Gui.V3Panels;
using Xunit;

namespace Interpreter.Tests {

    public class PanelsAndNativesTests : IPixelPanelListener, IV3PanelListener {

        /// <summary>
        /// Callbacks add to this under a lock, and xUnit gives each test a fresh instance, so it
        /// holds only that test's calls.
        /// </summary>
        private readonly List<string> calls = new List<string>();
        private readonly ManualResetEventSlim updated = new ManualResetEventSlim();
        /// <summary>
        /// Set by the pixel OnOpen and used to address simulated clicks and keys to that panel.
        /// </summary>
        private long id;

        private void Call(string call) {
            lock (calls) { calls.Add(call); }
        }

        /// <summary>
        /// Records red, green and blue only, for example "255,0,0".
        /// </summary>
        private static string Text(PixelColor c) {
            return c.Red + "," + c.Green + "," + c.Blue;
        }

        public void OnOpen(long id, int width, int height) { this.id = id; Call("open " + width + " " + height); }
        public void OnClose(long id) { Call("close"); }
        public void OnTitleChanged(long id, string title) { Call("title " + title); }
        public void OnFlipY(long id) { Call("flip"); }
        public void OnClear(long id, PixelColor color) { Call("clear " + Text(color)); }
        public void OnDrawPixel(long id, int x, int y, PixelColor color) { Call("pixel " + x + " " + y + " " + Text(color)); }
        /// <summary>
        /// Line and rectangle entries record geometry without colour.
        /// </summary>
        public void OnDrawLine(long id, int x0, int y0, int x1, int y1, PixelColor color) { Call("line " + x0 + " " + y0 + " " + x1 + " " + y1); }
        public void OnDrawRectangle(long id, int x, int y, int width, int height, PixelColor color) { Call("rectangle " + x + " " + y + " " + width + " " + height); }
        public void OnFillRectangle(long id, int x, int y, int width, int height, PixelColor color) { Call("fill " + x + " " + y + " " + width + " " + height + " " + Text(color)); }
        public void OnUpdate(long id) { Call("update"); updated.Set(); }
        public void OnOpen(int width, int height) { Call("3d open " + width + " " + height); }
        public void OnClose() { Call("3d close"); }
        public void OnTitleChanged(string title) { Call("3d title " + title); updated.Set(); }

        /// <summary>
        /// Polls like a 20-second wait loop, then returns the final state of the condition so the
        /// caller can assert it.
        /// </summary>
        private static bool WaitFor(Func<bool> condition) {
            for (int i = 0; i < 2000 && !condition(); i++) {
                Thread.Sleep(10);
            }
            return condition();
        }

        [Fact]
        public void APixelPanelDrawsThroughTheListenerAndGetsClicksAndKeysBack() {
            var panel = ServiceLocator.I.Get<ExecutionPixelPanel>();
            panel.SetListener(this);
            Process process = Programs.CompileClean(
                "class Board extends PixelPanel {\n" +
                "    public Board() { super(20, 10); }\n" +
                "    public void fireMouseClicked(int x, int y) { print(\"[click \" + x + \",\" + y + \"]\"); }\n" +
                "    public void fireKeyDown(char c) { print(\"[key \" + c + \"]\"); }\n" +
                "}\n" +
                "void handleMouseClick(int x, int y) { print(\"[global \" + x + \"]\"); }\n" +
                "Board b = new Board();\n" +
                "b.setTitle(\"Board\");\n" +
                "b.drawPixel(1, 2, new Color(255, 0, 256));\n" +
                "b.fillRectangle(0, 0, 5, 4, new Color(0, 0, 255));\n" +
                "b.updatePixels();\n");
            ManualResetEventSlim terminated = Programs.Start(process, null);
            Assert.True(updated.Wait(20000));
            // The program's Color(255, 0, 256) is expected to reach the listener as 255,0,0. The
            // list also shows there is no close yet.
            Assert.Equal(new[] { "open 20 10", "title Board", "pixel 1 2 255,0,0", "fill 0 0 5 4 0,0,255", "update" }, calls);

            // A single click must reach both the Board override and the global handleMouseClick:
            // "[click 3,4]" and "[global 3]".
            panel.OnMouseClicked(id, 3, 4);
            panel.OnKeyDown(id, 'k');
            Assert.True(WaitFor(() => Programs.Output.Contains("[click 3,4]") && Programs.Output.Contains("[global 3]") && Programs.Output.Contains("[key k]")));
            // The open panel keeps the program alive after its last statement. Releasing the
            // keep-alive lets it end, and ending closes the panel, which is why "close" is
            // expected last.
            Assert.False(terminated.IsSet);
            ServiceLocator.I.Get<ExecutionService>().Process.DownKeepAlive();
            Assert.True(terminated.Wait(20000));
            panel.SetListener(null);
            Assert.Equal("close", calls[calls.Count - 1]);
        }

        [Fact]
        public void TicksRunUntilStoppedAndAV3PanelOpensWithItsTitle() {
            // handleTick prints "t" on each tick until n reaches 3 and calls tickStop. The busy
            // loop then ends, and print(n) adds "3".
            Assert.Equal("ttt3", Programs.Run(
                "int n = 0;\n" +
                "void handleTick() { print(\"t\"); n++; if (n == 3) tickStop(); }\n" +
                "tickDelay(0.01);\n" +
                "tickStart();\n" +
                "while (n < 3) { }\n" +
                "print(n);"));
            // After a further 100 ms the output must be unchanged, showing that no tick ran after
            // tickStop.
            Thread.Sleep(100);
            Assert.Equal("ttt3", Programs.Output);

            ServiceLocator.I.Get<ExecutionV3Panel>().SetListener(this);
            ManualResetEventSlim terminated = Programs.Start(Programs.CompileClean("V3Panel v = new V3Panel(200, 100);\nv.setTitle(\"World\");"), null);
            // The 3D listener has no update callback, so updated is set here by the title change.
            Assert.True(updated.Wait(20000));
            ServiceLocator.I.Get<ExecutionService>().Process.DownKeepAlive();
            Assert.True(terminated.Wait(20000));
            ServiceLocator.I.Get<ExecutionV3Panel>().SetListener(null);
            Assert.Equal(new[] { "3d open 200 100", "3d title World", "3d close" }, calls);
        }

        [Fact]
        public void NativesComputeReadAndWrite() {
            string path = Path.Combine(Path.GetTempPath(), "natives-test.txt");
            // Worked values behind the expected text: atan2(1,1)*4 is pi, and dividing by 2*pi
            // gives 0.5. Reseeding with 42 repeats both random values, giving true, and
            // format(1234.5, 6, 2, true) is expected to give 001,234.50. A Date set to 86400000 is
            // in 1970, and adding it to Date(0) gives 86400000. The file yields the line "hello"
            // and then 'c'. exists, delete, exists gives true, true, false. In "  Hi  " the H is
            // at index 2. The thread's line must also appear before Run returns.
            Assert.Equal("4 3 1024 0.5\ntrue 001,234.50\n1970 86400000\nhello|c\ntruetruefalse\nHI 2\nthread\n", Programs.Run(
                "print(sqrt(16)); print(' '); print(round(2.6)); print(' '); print(pow(2, 10)); print(' '); print(atan2(1, 1) * 4 / 6.283185307179586); println();\n" +
                "seed(42); int a = random(1000); double x = random(); seed(42); print(a == random(1000) && x == random()); print(' ');\n" +
                "print(format(1234.5, 6, 2, true)); println();\n" +
                "Date d = new Date(); d.setTime(86400000); Date e = new Date(0); e.add(d);\n" +
                "print(d.year); print(' '); print(e.getTime()); println();\n" +
                "FileWriter w = new FileWriter(\"" + path + "\"); w.writeLine(\"hello\"); w.write('c'); w.close();\n" +
                "FileReader r = new FileReader(\"" + path + "\"); print(r.readLine()); print(\"|\"); print(r.read()); println(); r.close();\n" +
                "File f = new File(\"" + path + "\"); print(f.exists()); print(f.delete()); print(f.exists()); println();\n" +
                "String s = \"  Hi  \"; print(s.trim().toUpperCase() + \" \" + s.indexOf(\"H\")); println();\n" +
                "class Worker extends Thread { public void run() { print(\"thread\"); println(); } }\n" +
                "new Worker().start();"));
        }

    }

}
