using System;
using System.IO;
using CyControl;
using Xunit;

// The device is static in Usb_Communication, so the tests share it one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyControl.Tests
{
    public class CommandsTests
    {
        readonly Commands commands = new Commands();
        readonly StringWriter console = new StringWriter();

        public CommandsTests()
        {
            new Usb_Communication().Usb_connect();
            Console.SetOut(console);
        }

        // What went over the cable, as the stand-in prints it.
        string[] Sent()
        {
            return console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void Connect_SetAgc_ReadsItBack()
        {
            string value = "12";
            commands.SET_AGC(ref value);

            Assert.Equal("12", commands.GET_AGC());
            Assert.Equal("device <- $FX2SAGC12#62!", Sent()[0]);
        }
    }
}
