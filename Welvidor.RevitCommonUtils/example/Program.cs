using System;
using Welvidor.RevitCommonUtils;

/// <summary>
/// Builds a product key from a product id and a part class id and prints it.
/// Usage: Example.exe [product id] [part class id]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            CQbProductKey key = new CQbProductKey(args.Length > 0 ? args[0] : "", args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("id: " + key.id + ", part class id: " + key.partClassId);
            return 0;
        }
        catch (ArgumentNullException ex)
        {
            Console.WriteLine(ex.Message);
            return 1;
        }
    }
}
