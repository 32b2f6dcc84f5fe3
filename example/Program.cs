// The start: builds the scene and plays it from the commands on standard input, one a line (see README).
// Usage: dotnet run --project example [-- SEED] < example/match.txt
var scene = new Scene(args.Length > 0 ? int.Parse(args[0]) : null);
for (string line; (line = System.Console.ReadLine()) != null;) {
    line = line.Split('#')[0].Trim();
    if (line.Length == 0) continue;
    if (scene.Run(line)) System.Console.WriteLine("> " + line + "\n" + scene.Screen());
    else System.Console.Error.WriteLine("can't play: " + line);
}
