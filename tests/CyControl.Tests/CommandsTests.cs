/*
 * Each test drives Commands or Usb_Communication, then reads the Console output, where the CyUSB
 * device prints every bulk command as a "device <- " line. Values set on the device are stored and
 * come back from later get commands. The checksum in each expected string is the first two digits
 * of the ASCII sum from the dollar sign up to the hash.
 */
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

        /// <summary>
        /// xUnit builds a new instance for every test, so each test connects again and gets its own
        /// StringWriter. The redirect comes after Usb_connect, so nothing printed while connecting
        /// appears in Sent().
        /// </summary>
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
            // Checksum 62: "$FX2SAGC12" sums to 36+70+88+50+83+65+71+67+49+50 = 629.
            Assert.Equal("device <- $FX2SAGC12#62!", Sent()[0]);
        }

        [Fact]
        public void SetParameters_SendTheirCommands()
        {
            string aec = "$FX2SAEC120#67!", blc = "3", gain = "4", dtp = "1", hdr = "1";
            commands.Set_AEC(ref aec);
            commands.Set_BLC(ref blc);
            commands.Set_Digital_Gain(ref gain);
            commands.Set_Default_Digital_Gain();
            commands.Set_DTP(ref dtp);
            commands.Set_HDR(ref hdr);

            // Set_AEC is given a complete command, and the same string reaches the device. The DTP
            // command goes out with a leading space, hence the two spaces after the arrow.
            Assert.Equal(new[] { "device <- $FX2SAEC120#67!", "device <- $FX2SBLC3#58!", "device <- $FX2SDGV4#60!",
                "device <- $FX2SDGD#53!", "device <-  $FX2SDTP1#60!", "device <- $FX2SHDR1#59!" }, Sent());
        }

        [Fact]
        public void GetParameters_ReadBackWhatWasSet()
        {
            string aec = "$FX2SAEC120#67!", rncc = "5";
            commands.Set_AEC(ref aec);
            commands.Set_Rncc(ref rncc);

            Assert.Equal("120", commands.GET_AEC());
            Assert.Equal("5", commands.Get_Rncc());
            Assert.Equal("device <- $FX2SRNC5#60!", Sent()[1]);
        }

        [Fact]
        public void Binning_SendsItsCommands()
        {
            commands.Set_Normal_Operation();
            commands.Set_Row_Binning1();
            commands.Set_Row_Binning2();
            commands.Set_Col_Binning1();
            commands.Set_Col_Binning2();

            Assert.Equal(new[] { "device <- $FX2SBNO#55!", "device <- $FX2SBRB1#59!", "device <- $FX2SBRB2#59!",
                "device <- $FX2SBCB1#57!", "device <- $FX2SBCB2#57!" }, Sent());
        }

        [Fact]
        public void Query_ReturnsTheValueSet()
        {
            string agc = "34", code = "AGC";
            commands.SET_AGC(ref agc);

            // The query is "$FX2GQ#" plus the name; checksum 39 comes from "$FX2GQ" alone (396).
            // The device reads the name between the hash and the last three characters.
            Assert.Equal("34", commands.get_query_cmd(ref code));
            Assert.Equal("device <- $FX2GQ#AGC39!", Sent()[1]);
        }

        [Fact]
        public void CaptureImage_ThenReceiveData_FillsTheBuffer()
        {
            var image = new byte[360960];
            commands.Capture_Image();
            new Usb_Communication().Receive_data(image, image.Length);
            commands.capture_image();

            // The device fills index i with (i % 752 + i / 752) as a byte. The last index, 360959,
            // gives 751 + 479 = 1230, stored as 206, so a non-zero last byte shows the whole
            // buffer was written. Only bulk commands are printed; control transfers print nothing.
            Assert.NotEqual(0, image[image.Length - 1]);
            Assert.Equal(new[] { "device <- $FX2CPTR#55!", "device <-  $FX2APPCREI#76!" }, Sent());
        }

        [Fact]
        public void Modes_SendTheirCommands()
        {
            commands.Video_Mode();
            commands.RawImage_Mode();

            Assert.Equal(new[] { "device <- $FX2APPVMODE#84!", "device <- $RAWIMAGE#!" }, Sent());
        }

        [Fact]
        public void RawCommand_GivesBackTheReply()
        {
            var usb = new Usb_Communication();
            byte[] buffer = null;
            string reply = "", stale = "";
            usb.Send_Data("$FX2SHDR123#69!");
            usb.Send_Command("$FX2GHDR#53!");
            usb.Receive_response(ref buffer, ref reply);
            usb.Send_Data("$FX2SHDR1#59!");
            usb.Send_Command("$FX2GHDR#53!");
            usb.Receive_response(ref buffer, ref reply);
            // The device clears its reply once it is read, so this third read finds none. The
            // second read shows the newer value 1 replaced 123.
            usb.Receive_response(ref buffer, ref stale);

            Assert.Equal("$FX2GHDR1#58!", reply);
            // A read that gets nothing gives nothing, not the earlier reply.
            Assert.Equal("", stale);
        }

        [Fact]
        public void CalculateChecksum_KeepsTheFirstTwoDigitsOfTheSumFromDollarToHash()
        {
            // "$FX2GAEC" sums to 516, giving 51. The DTP case expects 60, from the 608 of
            // "$FX2SDTP1", so the leading space is not counted.
            Assert.Equal("51", commands.CalculateChecksum("$FX2GAEC#CS!"));
            Assert.Equal("", commands.CalculateChecksum("$RAWIMAGE#CS!"));
            Assert.Equal("60", commands.CalculateChecksum(" $FX2SDTP1#CS!"));
        }

        [Fact]
        public void FuncToGetVal_ChecksTheReply()
        {
            // A reply's checksum includes its value: 516 + 55 for "7" = 571, so 57. A wrong
            // checksum, an empty reply or a missing "!" gives "Invalid String"; a reply for
            // another code gives an empty string.
            Assert.Equal("7", commands.funcToGetVal("$FX2GAEC#51!", "$FX2GAEC7#57!"));
            Assert.Equal("$FX2GAEC7#57!", Properties.Settings.Default.Received_data);
            Assert.Equal("Invalid String", commands.funcToGetVal("$FX2GAEC#51!", "$FX2GAEC7#58!"));
            Assert.Equal("", commands.funcToGetVal("$FX2GAEC#51!", "$FX2GAGC12#61!"));
            Assert.Equal("Invalid String", commands.funcToGetVal("$FX2GAEC#51!", ""));
            Assert.Equal("Invalid String", commands.funcToGetVal("$FX2GAEC#51!", "$FX2GAEC7#57"));
        }
    }
}
