/*
 * Drives a Cypress USB device through the CyUSB library. Usb_connect picks the first enumerated
 * device and, unless it reports the FX3 streamer name, downloads firmware to its external RAM.
 * Commands are written as ASCII to endpoint 1, short replies are read from endpoint 3, and bulk
 * data is read from endpoint 2 after a vendor control request. The device and endpoint fields are
 * static, so every instance, including the one each Commands object creates, uses the device
 * chosen by the last Usb_connect call, and the transfer methods need that call to have run.
 */
using System;
using System.Text;
using System.Timers;
using CyUSB;
using System.IO;
using System.Windows.Forms;

namespace CyControl
{
       public class Usb_Communication
    {
        bool flag = true;
        static CyControlEndPoint CyControlEnd;
        static CyUSBDevice myDevice;
         static USBDeviceList usbDevices;
              
       static CyBulkEndPoint bulkEptOUT;
       static CyUSBEndPoint bulkEptINdata;
       static CyFX2Device fx;
       string s;
       string filename = Path.GetDirectoryName(Application.ExecutablePath);
       /// <summary>
       /// At most 200 bytes of a reply are read per call.
       /// </summary>
       byte[] buff_response = new byte[200];
       byte[] buff_data = new byte[360960];
       bool firmwareLoaded;

       public void Usb_connect()
        {
            usbDevices = new USBDeviceList(CyConst.DEVICES_CYUSB);
            if (usbDevices.Count == 0)
            {
                MessageBox.Show("\n \rNo Cypress USB Devices Found. Press Enter to Exit...");
            }
            
            
        
            myDevice = usbDevices[0] as CyUSBDevice;

            // Firmware is downloaded to external RAM only for devices that do not report the FX3
            // streamer name. A device that is not an FX2 device reports a failed download.
            if (myDevice != null && myDevice.FriendlyName != "Cypress FX3 USB StreamerExample Device")
            {

                CyFX2Device myFX2Device = myDevice as CyFX2Device;
                firmwareLoaded = myFX2Device != null && myFX2Device.LoadExternalRam(Properties.Settings.Default.Firmware_path);
                
                if (firmwareLoaded)
                {
                    MessageBox.Show("FW DWNLOAD SUCCESS");
                }
                else
                {
                    MessageBox.Show("FW DWNLOAD FAILURE");
                }
           
            }
            
            if (myDevice == null)
            {
                MessageBox.Show("\n \r No Device with VID/PID 04B4/00F1 is present Please plug the device.");
            }
        }

        /// <summary>
        /// Shared by all instances and overwritten by every transfer; only Receive_response reads
        /// it, so callers of the write methods cannot see a failed write.
        /// </summary>
        static bool bXferCompleted = false;

        public void Send_Command(String command)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(command);
            int len = buffer.Length;
            bulkEptOUT = myDevice.BulkOutEndPt;
            // The byte count XferData may update is not used afterward, and the OUT endpoint is
            // reset after each command.
            bXferCompleted = myDevice.EndPoints[1].XferData(ref buffer, ref len);
            bulkEptOUT.Reset();
        }

        static CyUSBEndPoint bulkEptINresponse;
        CyUSBEndPoint curEndpt;

        public void Receive_response(ref byte[] buffer, ref string result)
        {
          
                int len = buff_response.Length;

                bulkEptINresponse = myDevice.EndPoints[3];
                // len goes in as the array size and comes back as the number of bytes received,
                // which the decode below relies on.
                bXferCompleted = myDevice.EndPoints[3].XferData(ref buff_response, ref len);

                // The caller's variable now refers to this class's array, so the next read
                // overwrites whatever the caller holds.
                buffer = buff_response;
  
                // Only the bytes this read received are decoded; a failed read gives an empty
                // reply. NULs are stripped.
                s = Encoding.ASCII.GetString(buffer, 0, bXferCompleted ? len : 0);
                result = s.Replace("\0", string.Empty);
        }

        public void Receive_data( byte[] buffer, Int32 len)
        {


            // Sends vendor request 0xB2 to the device with no data stage and a 2000 ms timeout,
            // before the bulk read.
            CyControlEnd = myDevice.ControlEndPt;
           
            byte[] buff = new byte[1];
            int bytecount = 0;


            CyControlEnd.Direction = CyConst.DIR_TO_DEVICE;
            CyControlEnd.Target = CyConst.TGT_DEVICE;
            CyControlEnd.ReqType = CyConst.REQ_VENDOR;
            CyControlEnd.ReqCode = 0xB2;
            CyControlEnd.Value = 0x0000;
            CyControlEnd.Index = 0x0000;
            CyControlEnd.TimeOut = 2000;
            CyControlEnd.XferData(ref buff, ref bytecount);


            bulkEptINdata = myDevice.EndPoints[2];
            bool packetMode = false;

            // len is the caller's value passed by value, so the count actually received is not
            // returned; the caller's buffer is filled in place.
            bXferCompleted = bulkEptINdata.XferData(ref buffer, ref len, packetMode);

               flag = false;

        }

        /*This function used to send commands to the camera*/
        public void Send_Data(String command)
        {
            // Performs the same transfer as Send_Command.
            byte[] buffer = Encoding.ASCII.GetBytes(command);
            int len = buffer.Length;
            bulkEptOUT = myDevice.BulkOutEndPt;
            bXferCompleted = myDevice.EndPoints[1].XferData(ref buffer, ref len);
            bulkEptOUT.Reset();
        }
    } 
}
