// Stand-in for the laser controller that the host program drives: a Modbus RTU slave (address 1)
// on the serial port named on the command line, 9600 8N1. It answers functions 03, 04, 06 and 16
// from one bank of 65536 registers, with only the device behaviour the host program relies on
// (see the register map in DESIGN.md), and prints one line per request.
using System;
using System.Collections.Generic;
using System.IO.Ports;

static class LaserDevice
{
    const byte Slave = 1;
    static readonly ushort[] regs = new ushort[65536];

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: LaserDevice <serial port>");
            return 2;
        }
        regs[0] = 4;      // SysSte: standby
        regs[9] = 5000;   // Prf 50.00
        regs[16] = 10000; // Pwm 10.000
        regs[17] = 446;   // Tk1Set 44.6
        regs[18] = 496;   // Tk2Set 49.6

        using var port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
        port.ReadTimeout = 50;   // a pause this long ends a frame
        port.Open();
        Console.WriteLine("LaserDevice on " + args[0]);
        var frame = new List<byte>();
        var buffer = new byte[512];
        while (true)
        {
            try
            {
                int n = port.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < n; i++)
                    frame.Add(buffer[i]);
            }
            catch (TimeoutException)
            {
                frame.Clear();   // silence: drop an incomplete frame
                continue;
            }
            int length = FrameLength(frame);
            if (length == 0 || frame.Count < length)
                continue;
            byte[] request = frame.GetRange(0, length).ToArray();
            frame.Clear();
            byte[] reply = Answer(request);
            if (reply != null)
                port.Write(reply, 0, reply.Length);
        }
    }

    /// <summary>Length of the request frame at the start of buf, 0 while it is not yet known.</summary>
    static int FrameLength(List<byte> buf)
    {
        if (buf.Count < 2)
            return 0;
        if (buf[1] == 16)
            return buf.Count < 7 ? 0 : 9 + buf[6];
        return 8;
    }

    static byte[] Answer(byte[] req)
    {
        ushort crc = Crc16(req, req.Length - 2);
        if (req[req.Length - 2] != (byte)crc || req[req.Length - 1] != (byte)(crc >> 8))
        {
            Console.WriteLine("bad CRC, no answer");
            return null;
        }
        if (req[0] != Slave)
            return null;
        byte fn = req[1];
        int addr = (req[2] << 8) | req[3];
        int value = (req[4] << 8) | req[5];
        var reply = new List<byte> { Slave, fn };
        switch (fn)
        {
            case 3:
            case 4:
                if (value < 1 || value > 125 || addr + value > 65536)
                    return Exception(fn, 3);
                Console.WriteLine("read  fn {0:00} {1} x{2}", fn, addr, value);
                reply.Add((byte)(2 * value));
                for (int i = 0; i < value; i++)
                {
                    ushort v = Read(addr + i);
                    reply.Add((byte)(v >> 8));
                    reply.Add((byte)v);
                }
                break;
            case 6:
                Console.WriteLine("write fn 06 {0} = {1}", addr, value);
                Write(addr, (ushort)value);
                for (int i = 2; i < 6; i++)
                    reply.Add(req[i]);
                break;
            case 16:
                if (value < 1 || value > 123 || req[6] != 2 * value || addr + value > 65536)
                    return Exception(fn, 3);
                for (int i = 0; i < value; i++)
                {
                    ushort v = (ushort)((req[7 + 2 * i] << 8) | req[8 + 2 * i]);
                    Console.WriteLine("write fn 16 {0} = {1}", addr + i, v);
                    Write(addr + i, v);
                }
                for (int i = 2; i < 6; i++)
                    reply.Add(req[i]);
                break;
            default:
                return Exception(fn, 1);
        }
        return WithCrc(reply);
    }

    static ushort Read(int addr)
    {
        switch (addr)
        {
            case 19: return regs[17];   // Tk1 follows its setpoint
            case 20: return regs[18];   // Tk2 follows its setpoint
            case 64: return Power();
            default: return regs[addr];
        }
    }

    /// <summary>Power in hundredths of a watt: highest at Tk1Set 45.0 and Tk2Set 50.0, 0 unless running.</summary>
    static ushort Power()
    {
        if (regs[0] == 4 || regs[0] == 3)
            return 0;
        int d1 = regs[17] - 450, d2 = regs[18] - 500;
        return (ushort)Math.Max(0, 300 - (d1 * d1 + d2 * d2) / 2);
    }

    static void Write(int addr, ushort v)
    {
        regs[addr] = v;
        if (addr == 1 && v == 1)
            regs[0] = 1;     // power on: running
        else if (addr == 1 && v == 0)
            regs[0] = 4;     // power off: standby
        else if (addr == 5 && v == 1)
            regs[0] = 4;     // reset: standby
        else if (addr == 111)
            regs[112] = 100; // self test done at once
    }

    static byte[] Exception(byte fn, byte code)
    {
        Console.WriteLine("fn {0:00}: exception {1}", fn, code);
        return WithCrc(new List<byte> { Slave, (byte)(fn | 0x80), code });
    }

    static byte[] WithCrc(List<byte> frame)
    {
        ushort crc = Crc16(frame.ToArray(), frame.Count);
        frame.Add((byte)crc);
        frame.Add((byte)(crc >> 8));
        return frame.ToArray();
    }

    /// <summary>CRC-16/Modbus (polynomial 0xA001, start 0xFFFF), sent low byte first.</summary>
    static ushort Crc16(byte[] data, int length)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < length; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
        return crc;
    }
}
