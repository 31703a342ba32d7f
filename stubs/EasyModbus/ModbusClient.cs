// A small replacement, written for this project, for the Modbus TCP client library. It has only
// the members the settings page calls: connect, write a single coil (function 05), write a single
// register (function 06) and disconnect.
using System;
using System.IO;
using System.Net.Sockets;

namespace EasyModbus
{
    /// <summary>
    /// Modbus TCP client for one device. Every request carries the 7-byte MBAP header (transaction
    /// id, protocol id 0, length, unit id 1; big-endian) and waits for its reply. A lost link, a
    /// reply that does not match the request, or a Modbus exception reply throws an IOException.
    /// </summary>
    public class ModbusClient
    {
        // The one-shot tests connect on the UI thread, so connect and reply waits are kept short.
        private const int TimeoutMs = 1000;
        // The code never sets a unit id; 1 is the one the generated robot script uses.
        private const byte UnitId = 1;

        private readonly string ip;
        private readonly int port;
        private TcpClient client;
        private NetworkStream stream;
        private ushort transactionId;

        public ModbusClient(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public bool Connected
        {
            get { return client != null && client.Connected; }
        }

        /// <summary>
        /// Opens the TCP connection. A refused connection throws its SocketException, and no
        /// answer within about one second throws a SocketException with TimedOut.
        /// </summary>
        public void Connect()
        {
            TcpClient tcp = new TcpClient();
            try
            {
                IAsyncResult pending = tcp.BeginConnect(ip, port, null, null);
                if (!pending.AsyncWaitHandle.WaitOne(TimeoutMs))
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                tcp.EndConnect(pending);
                tcp.NoDelay = true;
                tcp.ReceiveTimeout = TimeoutMs;
                tcp.SendTimeout = TimeoutMs;
            }
            catch
            {
                tcp.Close();
                throw;
            }
            client = tcp;
            stream = tcp.GetStream();
        }

        /// <summary>Function 05: ON is sent as FF 00, OFF as 00 00.</summary>
        public void WriteSingleCoil(int address, bool value)
        {
            Request(0x05, address, value ? 0xFF00 : 0x0000);
        }

        /// <summary>Function 06: the value is sent as the unsigned 16-bit word.</summary>
        public void WriteSingleRegister(int address, int value)
        {
            Request(0x06, address, value);
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
                stream = null;
            }
        }

        // Sends one request whose PDU is fc, address word, value word; a correct reply echoes it.
        private void Request(byte function, int address, int value)
        {
            if (stream == null)
            {
                throw new IOException("Modbus: not connected.");
            }
            transactionId++;
            byte[] frame = new byte[12];
            WriteWord(frame, 0, transactionId);
            WriteWord(frame, 2, 0);
            WriteWord(frame, 4, 6);
            frame[6] = UnitId;
            frame[7] = function;
            WriteWord(frame, 8, address);
            WriteWord(frame, 10, value);
            // A socket error or a closed connection surfaces as an IOException from the stream.
            stream.Write(frame, 0, frame.Length);

            byte[] header = new byte[7];
            stream.ReadExactly(header, 0, header.Length);
            int length = (header[4] << 8) | header[5];
            if (ReadWord(header, 0) != transactionId || ReadWord(header, 2) != 0 || length < 2 || length > 254)
            {
                throw new IOException("Modbus: reply header does not match the request.");
            }
            byte[] pdu = new byte[length - 1];
            stream.ReadExactly(pdu, 0, pdu.Length);
            if (pdu[0] == (function | 0x80) && pdu.Length == 2)
            {
                throw new IOException("Modbus: exception code " + pdu[1] + " for function " + function
                    + " at address " + address + ".");
            }
            if (pdu.Length != 5 || pdu[0] != function || ReadWord(pdu, 1) != (address & 0xFFFF)
                || ReadWord(pdu, 3) != (value & 0xFFFF))
            {
                throw new IOException("Modbus: reply does not echo the request.");
            }
        }

        private static void WriteWord(byte[] buffer, int offset, int word)
        {
            buffer[offset] = (byte)(word >> 8);
            buffer[offset + 1] = (byte)word;
        }

        private static int ReadWord(byte[] buffer, int offset)
        {
            return (buffer[offset] << 8) | buffer[offset + 1];
        }
    }
}
