/*
 * Takes an AGC value from the command line, connects, sends the value and prints what the device
 * reports back. It then requests an image and prints how many bytes are non-zero and the first
 * eight.
 */
using System;
using System.Linq;
using CyControl;

namespace Example
{
    // Sets the camera's AGC value, reads it back, captures an image and reads its data.
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- <AGC value>");
                return;
            }

            new Usb_Communication().Usb_connect();
            var commands = new Commands();
            string agc = args[0];
            commands.SET_AGC(ref agc);
            Console.WriteLine("AGC read back: " + commands.GET_AGC());

            commands.Capture_Image();
            // 360960 is 752 * 480, the frame size CyUSBDevice fills; its ReadFrame copies at most
            // that many bytes.
            var image = new byte[360960];
            new Usb_Communication().Receive_data(image, image.Length);
            Console.WriteLine("image: " + image.Count(b => b != 0) + " of " + image.Length + " bytes non-zero, first: "
                + string.Join(" ", image.Take(8)));
        }
    }
}
