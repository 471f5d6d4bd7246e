/*
 * Reads a config file of interval-and-URL lines, then polls each URL on its own thread at that
 * interval and redraws the console with the latest response. Main parses the file into two
 * parallel lists, Times and Urls, where the same index in each belongs to one config line. Each
 * thread runs sendRequest, which calls PrintRequest after every successful download. PrintRequest
 * reads both shared lists to redraw the job list with the answering entry marked, then shows a
 * shortened response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net;

namespace CornJob
{
    class Program
    {
        static void Main(string[] args)
        {
            // Times and Urls are kept in step: each config line adds one item to both, so an index
            // identifies one job.
            List<int> Times = new List<int>();
            List<string> Urls = new List<string>();
            Console.WriteLine("Service Runing :)");
            Console.WriteLine();
            // The file name is relative, so it is resolved against the current working directory.
            string[] all_lines = File.ReadAllLines("CornJob Config.txt");
            foreach (string line in all_lines)
            {
                // The interval is the text before the first space, parsed as milliseconds; for a
                // line starting "1000 ", time is 1000.
                int time = int.Parse(line.Substring(0,line.IndexOf(" ")));
                Times.Add(time);
                // The URL is everything from the last space to the end of the line, that space
                // included.
                string url = line.Substring(line.LastIndexOf(" "),line.Length-line.LastIndexOf(" "));
                Urls.Add(url);
                Console.WriteLine("\t" + url + " Every " + time + " Ms");
            }


            // Each entry with index 0 to 20 gets its own thread; the index is passed so
            // PrintRequest can mark which entry answered.
            if (Urls.Count > 0)
                new Thread(() => { sendRequest(0, Urls[0], Times[0], Urls, Times); }).Start();
            if(Urls.Count > 1)
                new Thread(() => { sendRequest(1, Urls[1], Times[1], Urls, Times); }).Start();
            if (Urls.Count > 2)
                new Thread(() => { sendRequest(2, Urls[2], Times[2], Urls, Times); }).Start();
            if (Urls.Count > 3)
                new Thread(() => { sendRequest(3, Urls[3], Times[3], Urls, Times); }).Start();
            if (Urls.Count > 4)
                new Thread(() => { sendRequest(4, Urls[4], Times[4], Urls, Times); }).Start();
            if (Urls.Count > 5)
                new Thread(() => { sendRequest(5, Urls[5], Times[5], Urls, Times); }).Start();
            if (Urls.Count > 6)
                new Thread(() => { sendRequest(6, Urls[6], Times[6], Urls, Times); }).Start();
            if (Urls.Count > 7)
                new Thread(() => { sendRequest(7, Urls[7], Times[7], Urls, Times); }).Start();
            if (Urls.Count > 8)
                new Thread(() => { sendRequest(8, Urls[8], Times[8], Urls, Times); }).Start();
            if (Urls.Count > 9)
                new Thread(() => { sendRequest(9, Urls[9], Times[9], Urls, Times); }).Start();
            if (Urls.Count > 10)
                new Thread(() => { sendRequest(10, Urls[10], Times[10], Urls, Times); }).Start();
            if (Urls.Count > 11)
                new Thread(() => { sendRequest(11, Urls[11], Times[11], Urls, Times); }).Start();
            if (Urls.Count > 12)
                new Thread(() => { sendRequest(12, Urls[12], Times[12], Urls, Times); }).Start();
            if (Urls.Count > 13)
                new Thread(() => { sendRequest(13, Urls[13], Times[13], Urls, Times); }).Start();
            if (Urls.Count > 14)
                new Thread(() => { sendRequest(14, Urls[14], Times[14], Urls, Times); }).Start();
            if (Urls.Count > 15)
                new Thread(() => { sendRequest(15, Urls[15], Times[15], Urls, Times); }).Start();
            if (Urls.Count > 16)
                new Thread(() => { sendRequest(16, Urls[16], Times[16], Urls, Times); }).Start();
            if (Urls.Count > 17)
                new Thread(() => { sendRequest(17, Urls[17], Times[17], Urls, Times); }).Start();
            if (Urls.Count > 18)
                new Thread(() => { sendRequest(18, Urls[18], Times[18], Urls, Times); }).Start();
            if (Urls.Count > 19)
                new Thread(() => { sendRequest(19, Urls[19], Times[19], Urls, Times); }).Start();
            if (Urls.Count > 20)
                new Thread(() => { sendRequest(20, Urls[20], Times[20], Urls, Times); }).Start();

            // Holds Main until a key is pressed; the request threads are foreground threads by
            // default, so they keep the process alive after Main returns.
            Console.ReadKey();
        }
        /// <summary>
        /// Loops forever with its own WebClient. It sleeps before each request, so the first
        /// download comes one full interval after start. A WebException is discarded and the loop
        /// waits for the next try.
        /// </summary>
        public static void sendRequest(int i, string url, int time, List<string> Urls, List<int> Times)
        {
            WebClient web_client = new WebClient();
            while (true)
            {
                Thread.Sleep(time);
                try
                {
                    string Response = web_client.DownloadString(url);
                    PrintRequest(i, Response, Urls, Times);
                }
                catch (WebException) { }
            }
        }

        /// <summary>
        /// Redraws the whole screen after each response: the header, then every job, with entry i
        /// shown as "Recived" instead of indented, then the response.
        /// </summary>
        public static void PrintRequest(int i, string Response, List<string> Urls, List<int> Times)
        {
            Console.Clear();
            Console.WriteLine("Service Runing :)");
            Console.WriteLine();
            for (int x = 0; x < Urls.Count; x++)
            {
                if (i == x)
                {
                    Console.WriteLine("Recived " + Urls[x] + " Every " + Times[x] + " Ms");
                }
                else {
                    Console.WriteLine("\t" + Urls[x] + " Every " + Times[x] + " Ms");
                }
            }
            Console.WriteLine();
            // Responses longer than 80 characters are cut to 80 plus "..."; a 100-character body
            // shows its first 80.
            if(Response.Length > 80)
                Console.WriteLine("\t" + Response.Substring(0,80) + "...");
            else
                Console.WriteLine("\t" + Response);
        }
    }
}
