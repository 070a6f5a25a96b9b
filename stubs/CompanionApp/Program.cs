// Stand-in for the companion app (the product's main program), which cannot be had here: it
// listens where the preview's extract button posts, prints the body of each POST (the archive
// path) and answers 200.
using System;
using System.IO;
using System.Net;

internal static class Program
{
    private static void Main()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:54321/");
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:54321/");
        while (true)
        {
            var context = listener.GetContext();
            if (context.Request.HttpMethod == "POST")
            {
                using var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding);
                Console.WriteLine(reader.ReadToEnd());
            }

            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }
}
