// The one short example that plays Grasshopper's part: it loads the plug-in, reads a definition
// (Grasshopper's canvas in text), solves it in a GH_Document and prints what every component gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Display;

namespace Host
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // No byte-order mark is written, so the em dash, times sign and ellipsis that Print
            // writes come out as plain UTF-8.
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host.exe DEFINITION [--seconds N]");
                return 2;
            }
            // The wait is read only from the second and third arguments. Otherwise it is 0 and the
            // loop below ends at once. double.Parse throws on text that is not a number.
            var seconds = args.Length > 2 && args[1] == "--seconds" ? double.Parse(args[2]) : 0;

            // 像 Grasshopper 一样加载插件：程序集信息，然后每个公开的组件和参数
            var plugin = typeof(Components.ComponentsInfo).Assembly;
            // Single throws unless the plug-in holds exactly one subclass of GH_AssemblyInfo.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetTypes().Single(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))));
            Console.WriteLine($"Plug-in {info.Name} {info.AssemblyVersion} {info.Id} icon {info.Icon?.Width}x{info.Icon?.Height}");
            // Keyed by short type name, which is what a definition line names; two exported types
            // with the same name make ToDictionary throw.
            var classes = plugin.GetExportedTypes().Where(t => !t.IsAbstract && (t.IsSubclassOf(typeof(GH_Component)) || typeof(IGH_Param).IsAssignableFrom(t)))
                .ToDictionary(t => t.Name);
            foreach (var type in classes.Values)
            {
                // dynamic resolves Name and Icon_24x24 at run time, for components and parameters
                // alike.
                dynamic loaded = Activator.CreateInstance(type);
                Console.WriteLine($"  {type.Name}: {loaded.Name} icon {loaded.Icon_24x24?.Width}x{loaded.Icon_24x24?.Height}");
            }

            // 定义：每行一个组件 "id = 类名 输入=值 …"；"其他id.输出名" 表示连线
            var document = new GH_Document();
            var ids = new Dictionary<string, GH_Component>();
            // Text after '#' is dropped and blank lines are skipped.
            foreach (var line in File.ReadAllLines(args[0]).Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0))
            {
                // A line that does not start with "id = Class" leaves the group empty, and the
                // lookup in classes then throws.
                var head = Regex.Match(line, @"^(\w+)\s*=\s*(\w+)");
                var component = (GH_Component)Activator.CreateInstance(classes[head.Groups[2].Value]);
                // Assignments after the head are grouped by input name, so "x=a.Out x=3" gives
                // input x both a wire and a value. Quotes let a value hold spaces.
                foreach (var group in Regex.Matches(line.Substring(head.Length), "(\\w+)=(\"[^\"]*\"|\\S+)").Cast<Match>().GroupBy(m => m.Groups[1].Value))
                {
                    var input = component.Params.Input.Single(p => p.Name == group.Key);
                    var typed = new List<object>();
                    foreach (var value in group.Select(m => m.Groups[2].Value.Trim('"')))
                    {
                        var wire = value.Split('.');
                        // Only ids from earlier lines can be wired. "1.5" splits into two parts,
                        // but "1" is no id, so it stays a literal.
                        if (wire.Length == 2 && ids.TryGetValue(wire[0], out var source))
                            input.AddSource(source.Params.Output.Single(p => p.Name == wire[1]));
                        else
                            typed.Add(value);
                    }
                    // Literals stay strings. This also runs when every value was a wire, which
                    // leaves empty persistent data.
                    input.SetPersistentData(typed.ToArray());
                }
                ids[head.Groups[1].Value] = component;
                // update is false so nothing solves until the whole definition is built.
                document.AddObject(component, false);
            }

            // Subscribed before the first solution so that solution prints too, and again after
            // every later solution raised during the wait.
            document.SolutionEnd += (sender, e) => Print(ids);
            document.NewSolution(true);

            // 保持文档存活（实时连接、定时器），然后移除所有组件以关闭连接和定时器
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                // Pumps this thread's window messages and timers; the sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            foreach (var component in ids.Values)
                document.RemoveObject(component, false);
            return 0;
        }

        private static void Print(Dictionary<string, GH_Component> components)
        {
            Console.WriteLine($"--- solution {DateTime.Now:HH:mm:ss.fff}");
            foreach (var pair in components)
            {
                var component = pair.Value;
                Console.WriteLine($"[{pair.Key}] {component.Name}{(string.IsNullOrEmpty(component.Message) ? "" : " — " + component.Message)}");
                foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                    foreach (var message in component.RuntimeMessages(level))
                        Console.WriteLine($"  {level}: {message}");
                // Empty outputs are skipped. At most 12 branches and 6 items per branch are
                // printed, each branch with its item count.
                foreach (var output in component.Params.Output.Where(p => !p.VolatileData.IsEmpty))
                {
                    Console.WriteLine($"  {output.Name}:");
                    var data = output.VolatileData;
                    foreach (var path in data.Paths.Take(12))
                    {
                        var items = data.get_Branch(path).Cast<object>().ToList();
                        Console.WriteLine($"    {path} ({items.Count}) {string.Join("; ", items.Take(6))}{(items.Count > 6 ? "; …" : "")}");
                    }
                    if (data.PathCount > 12) Console.WriteLine($"    … {data.PathCount - 12} more branches");
                }
                if (!component.IsPreviewCapable || component.Hidden) continue;
                // A fresh pipeline per component, so Drawn holds only this component's calls,
                // counted once per Kind.
                var pipeline = new DisplayPipeline();
                try
                {
                    component.DrawViewportWires(new GH_PreviewArgs(pipeline));
                    component.DrawViewportMeshes(new GH_PreviewArgs(pipeline));
                }
                catch (Exception e)
                {
                    // A preview that throws is reported, and the remaining components still print.
                    Console.WriteLine($"  preview failed: {e.Message}");
                }
                if (pipeline.Drawn.Count > 0)
                    Console.WriteLine("  preview: " + string.Join(", ", pipeline.Drawn.GroupBy(d => d.Kind).Select(g => $"{g.Key} ×{g.Count()}")));
            }
        }
    }
}
