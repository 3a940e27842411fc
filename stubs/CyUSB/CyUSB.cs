// Stand-in for Cypress's CyUSB library and for the camera on the cable, neither of which these
// machines have. It holds only the members that CyControl calls and behaves as one simulated
// camera: commands written to it are printed as "device <- ..." lines, set values are stored and
// read back, and a vendor request 0xB2 arms one image frame for the bulk IN endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CyUSB
{
    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
        public const byte DIR_TO_DEVICE = 0x00;
        public const byte TGT_DEVICE = 0x00;
        public const byte REQ_VENDOR = 0x02;
    }

    public class USBDeviceList
    {
        // One camera, attached afresh for every new list.
        readonly List<CyUSBDevice> devices = new List<CyUSBDevice> { new CyUSBDevice() };

        public USBDeviceList(byte deviceMask)
        {
        }

        public int Count
        {
            get { return devices.Count; }
        }

        public CyUSBDevice this[int index]
        {
            get { return index < devices.Count ? devices[index] : null; }
        }
    }

    public class CyUSBDevice
    {
        const int FrameBytes = 752 * 480;

        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        byte[] reply;
        bool frameArmed;

        internal CyUSBDevice()
        {
            var control = new CyControlEndPoint();
            control.Transfer = (buf, len) => { frameArmed |= control.ReqCode == 0xB2; return len; };
            EndPoints = new CyUSBEndPoint[]
            {
                control,
                new CyBulkEndPoint { Transfer = Command },
                new CyBulkEndPoint { Transfer = ReadFrame },
                new CyBulkEndPoint { Transfer = ReadReply },
            };
        }

        public string FriendlyName
        {
            get { return "Cypress FX3 USB StreamerExample Device"; }
        }

        public CyUSBEndPoint[] EndPoints { get; private set; }

        public CyControlEndPoint ControlEndPt
        {
            get { return (CyControlEndPoint)EndPoints[0]; }
        }

        public CyBulkEndPoint BulkOutEndPt
        {
            get { return (CyBulkEndPoint)EndPoints[1]; }
        }

        int Command(byte[] buf, int len)
        {
            string sent = Encoding.ASCII.GetString(buf, 0, len);
            Console.WriteLine("device <- " + sent);
            string command = sent.TrimStart();
            int hash = command.IndexOf('#');
            if (command.StartsWith("$FX2S") && hash >= 8)
            {
                values[command.Substring(5, 3)] = command.Substring(8, hash - 8);
            }
            else if (command.StartsWith("$FX2G") && hash > 5)
            {
                // A query "$FX2GQ#<name><two checksum digits>!" asks for the value stored under <name>.
                string code = command.Substring(5, hash - 5);
                string key = code == "Q" ? command.Substring(hash + 1, Math.Max(0, command.Length - hash - 4)) : code;
                string value;
                values.TryGetValue(key, out value);
                string payload = command.Substring(0, hash) + value;
                int sum = 0;
                foreach (byte b in Encoding.ASCII.GetBytes(payload))
                    sum += b;
                reply = Encoding.ASCII.GetBytes(payload + "#" + sum.ToString().Substring(0, 2) + "!");
            }
            return len;
        }

        int ReadReply(byte[] buf, int len)
        {
            if (reply == null)
                return -1;
            int count = Math.Min(reply.Length, buf.Length);
            Array.Copy(reply, buf, count);
            reply = null;
            return count;
        }

        int ReadFrame(byte[] buf, int len)
        {
            if (!frameArmed)
                return -1;
            frameArmed = false;
            int count = Math.Min(Math.Min(len, buf.Length), FrameBytes);
            for (int i = 0; i < count; i++)
                buf[i] = (byte)(i % 752 + i / 752);
            return count;
        }
    }

    public class CyFX2Device : CyUSBDevice
    {
        public bool LoadExternalRam(string fileName)
        {
            return File.Exists(fileName);
        }
    }

    public class CyUSBEndPoint
    {
        // Moves up to len bytes and returns how many moved, or -1 when nothing can move.
        internal Func<byte[], int, int> Transfer;

        public bool XferData(ref byte[] buf, ref int len)
        {
            int moved = Transfer(buf, len);
            len = Math.Max(moved, 0);
            return moved >= 0;
        }

        public bool XferData(ref byte[] buf, ref int len, bool packetMode)
        {
            return XferData(ref buf, ref len);
        }

        public void Reset()
        {
        }
    }

    public class CyBulkEndPoint : CyUSBEndPoint
    {
    }

    public class CyControlEndPoint : CyUSBEndPoint
    {
        public byte Direction { get; set; }
        public byte Target { get; set; }
        public byte ReqType { get; set; }
        public byte ReqCode { get; set; }
        public ushort Value { get; set; }
        public ushort Index { get; set; }
        public int TimeOut { get; set; }
    }
}
