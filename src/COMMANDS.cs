/*
 * Builds ASCII command frames for a USB camera and parses its replies. Most frames have the form
 * $FX2<code><data>#<checksum>!, and CalculateChecksum fills the CS placeholder before
 * Usb_Communication.Send_Command writes the frame. The Get methods then read a reply with
 * Receive_response and pass it, together with the sent command, to funcToGetVal, which checks the
 * reply's checksum and cuts out the value. Device state lives in static fields of
 * Usb_Communication, so the private usb instance works only after Usb_connect has run on some
 * instance.
 */
using System;
using System.Linq;
using System.Text;
using System.Timers;
using CyUSB;
using System.Windows.Forms;

namespace CyControl
{
    public class Commands
    {
        #region Created Variables

        /// <summary>
        /// Receive_response reassigns this field by reference to its own 200-byte response array,
        /// so after the first Get call the 360960-byte array is no longer referenced here.
        /// </summary>
        private byte[] Responsebuff = new byte[360960];
        string result;
        public int btlsize;
        string FinalString;
        string FinalString1;
        Usb_Communication usb = new Usb_Communication();

        #endregion Created Variables

        //==============================================================================================
      #region Write Commands
    /*This Function is used to calculate checksum*/
       

        public string CalculateChecksum(String input)
        {
            // Only strings containing FX2 get a checksum; any other input yields an empty string,
            // so the CS placeholder is removed rather than filled.
            string csum = "";
            if (input.Contains("FX2"))
            {
            // The span starts at '$' and stops before '#', so a leading space or anything after
            // '#' is not summed.
            int start = input.IndexOf("$");
            int length = input.IndexOf("#") - start;
            string span = input.Substring(start, length);

            byte[] bytes = Encoding.ASCII.GetBytes(span);

            int sum = 0;


            foreach (byte b in bytes)
             sum += b;

            csum = sum.ToString();
            // The checksum is the first two decimal digits of the byte sum, not the sum modulo
            // 100: for "$FX2SBNO#CS!" the span sums to 550, so the checksum is "55" and the frame
            // becomes "$FX2SBNO#55!".
            csum = csum.Substring(0, 2);

            }
            
            return csum;
        }

       
       

        /// <summary>
        /// Returns the reply's value field, an empty string when the checksum matches but the reply
        /// lacks the sent command's prefix, or "Invalid String" when framing or checksum fail.
        /// </summary>
        public string funcToGetVal(string command, string str)
        {
            // The raw reply is stored in application settings before any check, so it is kept even
            // when it proves invalid.
            Properties.Settings.Default.Received_data = str;
            string value = "";
            string val = "";
            string csum_got = "";
            string csum_cal = "";

            int i = command.IndexOf('#');

            int pos_charHash_cmd = i - 1;
            // substr_cmd is the sent command up to its '#'; i is also its length, so the value in
            // the reply is taken from index i.
            string substr_cmd = command.Substring(0, i);
            int j = str.IndexOf('#');
            int k = str.IndexOf('!');
            // An empty reply, or one without '#' followed by '!', is not a valid reply.
            if (j < 0 || k < j)
                return "Invalid String";

            // The payload passed to the checksum includes the '#', but CalculateChecksum stops
            // before it.
            val = str.Substring(0, j + 1);
            int len = k - (j + 1);

            // For command "$FX2GAEC#" (i = 8) and reply "$FX2GAEC120#..." (j = 11), valueLength = 3
            // and the value is "120".
            int valueLength = j - (pos_charHash_cmd + 1);

            // csum_got is everything between the reply's '#' and '!' and must equal the recomputed
            // checksum exactly, so a reply without FX2 passes only when nothing lies between them.
            csum_got = str.Substring(j + 1, len);

            /*It will search from correct command in the response from the camera*/
            csum_cal = CalculateChecksum(val);
            if (csum_got == csum_cal)
            {
                // The prefix may appear anywhere in the reply, but the value is still cut from
                // index i, so the cut is correct only when the reply starts with the prefix.
                if (str.Contains(substr_cmd))
                {
                    value = str.Substring(i, valueLength);
                }
                return value;
            }
            else
            {
                value = "Invalid String";
            }
            return value;
        }




        #endregion Write Commands
        //=================================================================================================================
#region Set Values

       public void Set_AEC(ref string Command_data)
        {
            // Unlike the other setters, the caller's string is sent unchanged, with no $FX2
            // framing or checksum added; Command_data is only read despite being passed by ref.
            usb.Send_Command(Command_data);
        }

        public void SET_AGC(ref string Command_data)
        {
            int m = Properties.Settings.Default.Agc_flag;

            string Command;

            // Both cases build the same frame, so Agc_flag does not change what is sent.
            switch (m)
            {

                case 77:
                    {
                        Command = "$FX2SAGC" + Command_data+ "#CS!";
                        break;
                    }

                default:
                    {
                        Command = "$FX2SAGC" + Command_data + "#CS!";
                        break;
                    }
            }
            

             // Replace acts on every "CS" in the string, not only the placeholder after '#'.
             Command = Command.Replace("CS", CalculateChecksum(Command));
             usb.Send_Command(Command);

        }

        public void Set_BLC(ref string Command_data)
        {
            // Setter frames put Command_data between the three-letter code and '#', so the data is
            // part of the checksummed span.
            string command = "$FX2SBLC" + Command_data + "#CS!";
            command = command.Replace("CS", CalculateChecksum(command));
            usb.Send_Command(command);
        }

        //------------------------------------------------------------------------------------------
        public void Set_Rncc(ref string Command_data)
        {
            string command = "$FX2SRNC" + Command_data + "#CS!";

            command = command.Replace("CS", CalculateChecksum(command));


            usb.Send_Command(command);
        }
        //--------------------------------------------------------------------------------
        public void Set_Normal_Operation()
        {
            // The fixed-command methods below differ only in the code between $FX2 and '#'; each
            // computes its checksum at call time.
            string Command = "$FX2SBNO#CS!";

            Command = Command.Replace("CS", CalculateChecksum(Command));
            usb.Send_Command(Command);
        }

        public void Set_Row_Binning1()
        {
            string Command = "$FX2SBRB1#CS!";
            Command = Command.Replace("CS", CalculateChecksum(Command));
            usb.Send_Command(Command);
        }

        public void Set_Row_Binning2()
        {
            string Command = "$FX2SBRB2#CS!";
             Command = Command.Replace("CS", CalculateChecksum(Command));
            usb.Send_Command(Command);
        }

        public void Set_Col_Binning1()
        {
            string Command = "$FX2SBCB1#CS!";

        Command = Command.Replace("CS", CalculateChecksum(Command));
        usb.Send_Command(Command);
        }

        public void Set_Col_Binning2()
        {
            string Command = "$FX2SBCB2#CS!";
        Command = Command.Replace("CS", CalculateChecksum(Command));
        usb.Send_Command(Command);
        }


        public void Set_Digital_Gain(ref string Command_data)
        {
            string Command = "$FX2SDGV" + Command_data + "#CS!";

            Command = Command.Replace("CS", CalculateChecksum(Command));
            usb.Send_Command(Command);
        }

        public void Set_Default_Digital_Gain()
        {
            string Command = "$FX2SDGD#CS!";
             Command = Command.Replace("CS", CalculateChecksum(Command));
             usb.Send_Command(Command);
        }


        public void Set_DTP(ref string Command_data)
        {
            // The leading space is sent but not checksummed, because the span starts at '$'.
            string command = " $FX2SDTP"+ Command_data + "#CS!";

             command = command.Replace("CS", CalculateChecksum(command));
             usb.Send_Command(command);
            
        }

        public void Set_HDR(ref string Command_data)
        {
            string command = "$FX2SHDR" + Command_data + "#CS!";
             command = command.Replace("CS", CalculateChecksum(command));
            usb.Send_Command(command);
        }

        #endregion Set Values
        //=======================================================================================================
        #region Image_Capture

        public void Capture_Image()
        {
            string command = "$FX2CPTR#CS!";
             command = command.Replace("CS", CalculateChecksum(command));
            usb.Send_Command(command);


        }
        #endregion Image_Capture
        //============================================================================================================

        public string GET_AEC()
        {
            string Command = "$FX2GAEC#CS!";
             Command = Command.Replace("CS", CalculateChecksum(Command));
            string reply = "";
            usb.Send_Command(Command);
            // The decoded text comes back in reply; Responsebuff is left pointing at the raw
            // response bytes.
            usb.Receive_response(ref Responsebuff, ref reply);

    for (int j = 0; j <= 1000; j++)
    { }
            // The command is passed with its checksum filled so that funcToGetVal can find its '#'
            // and the value's start.
            return funcToGetVal(Command, reply);
        }

        public string GET_AGC()
        {
            string Command = "$FX2GAGC#CS!";

            Command = Command.Replace("CS", CalculateChecksum(Command));
            string reply = "";
            usb.Send_Command(Command);
            usb.Receive_response(ref Responsebuff, ref reply);
             for (int j = 0; j <= 1000; j++)
                 { }
            return funcToGetVal(Command, reply);
         
        }

        public string Get_Rncc()
        {
            string Command = "$FX2GRNC#CS!";

           Command = Command.Replace("CS", CalculateChecksum(Command));
           string reply = "";
           usb.Send_Command(Command);

           usb.Receive_response(ref Responsebuff, ref reply);
             for (int j = 0; j <= 1000; j++)
             { }
             return funcToGetVal(Command, reply);
          
        }

        public string get_query_cmd(ref string query)
        {
            // Here '#' comes before query, so the checksum covers only "$FX2GQ" (sum 396, checksum
            // "39"), and funcToGetVal takes the value from index 6 of the reply.
            string Command = "$FX2GQ#" + query + "CS!";
                Command = Command.Replace("CS", CalculateChecksum(Command));
            string reply = "";
           usb.Send_Command(Command);
           usb.Receive_response(ref Responsebuff, ref reply);
          
            for (int j = 0; j <= 1000; j++)
            { }

            return funcToGetVal(Command, reply);

        }

        #region Application_commands
        public void capture_image()
        {
            // The leading space is sent but excluded from the checksum, as in Set_DTP.
            string command = " $FX2APPCREI#CS!";
          command = command.Replace("CS", CalculateChecksum(command));
        usb.Send_Command(command);

        }
        public void Video_Mode()
        {
            string command = "$FX2APPVMODE#CS!";
            command=command.Replace("CS", CalculateChecksum(command));
            usb.Send_Command(command);

        }

        public void RawImage_Mode()
        {
            // Without FX2 the checksum is empty, so the frame sent is "$RAWIMAGE#!".
            string command = "$RAWIMAGE#CS!";
            command=command.Replace("CS", CalculateChecksum(command));
            usb.Send_Command(command);
        }

        #endregion Application_commands

    }

}
