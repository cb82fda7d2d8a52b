using System;
using System.Drawing.Imaging;
using System.Linq;
using Quicker.ScreenSelectLib;

// Usage: ScreenSelectExample.exe Point|Color|Window|Control|Rectangle [--image] [--border]
// Opens the screen selector and prints the whole result; with --image the selected part of the
// screen is saved as selection.png. --border keeps the window's invisible border.
class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        var type = (ScreenSelectType)Enum.Parse(typeof(ScreenSelectType), args.FirstOrDefault() ?? "Point", true);
        var options = new SelectOptions { IncludeWindowInvisibleBorder = args.Contains("--border") };
        var result = ScreenSelector.Select(type, args.Contains("--image"), options);
        foreach (var property in typeof(ScreenSelectResult).GetProperties())
        {
            Console.WriteLine($"{property.Name}: {property.GetValue(result)}");
        }
        if (result.Image != null)
        {
            result.Image.Save("selection.png", ImageFormat.Png);
            Console.WriteLine($"Image saved: selection.png ({result.Image.Width}x{result.Image.Height})");
        }
        return result.IsSuccess ? 0 : 1;
    }
}
