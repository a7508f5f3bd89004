// The start: boots the phone stand-in on a device folder, starts the app's launcher activity and
// does the phone's part, one command a line from standard input (see README).
using System;
using Android;

class Program
{
    static void Main(string[] args)
    {
        Phone.Said += text => Console.WriteLine(text);
        Phone.Start(args.Length > 0 ? args[0] : "device");
        Phone.Idle();
        string line;
        // The loop stops at end of input or once Phone.Ended is set; Idle runs once before the
        // first read and after every command, including one that failed.
        while (!Phone.Ended && (line = Console.ReadLine()) != null)
        {
            // Splits at the first space only, so the "type" value keeps its spaces; an empty line
            // gives an empty first word, which the "" case ignores.
            var words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "show": Console.Write(Phone.Screen()); break;
                    case "tap": Phone.Tap(rest); break;
                    case "item": Phone.Item(int.Parse(rest)); break;
                    case "type": var field = rest.Split(' ', 2); Phone.Type(field[0], field.Length > 1 ? field[1] : ""); break;
                    case "menu": Phone.Pick(rest); break;
                    case "button": Phone.Press(rest); break;
                    case "snackbar": Phone.SnackbarAction(); break;
                    case "back": Phone.Back(); break;
                    case "push": Phone.Push(rest); break;
                    case "offline": Phone.Online = false; break;
                    case "online": Phone.Online = true; break;
                    case "": break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                // Any failing command, such as "item" with a non-number, is printed and the loop
                // goes on.
                Console.WriteLine("error: " + e.Message);
            }
            Phone.Idle();
        }
    }
}
