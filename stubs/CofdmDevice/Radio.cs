// Stand-in for the COFDM radio: its settings and its answers to AT commands.
// It has no radio link, so the link figures in AT+MWSTATUS are plain idle ones.
using System;
using System.Collections.Generic;

namespace CofdmDevice
{
    /// <summary>
    /// Keeps the settings in a dictionary that the constructor fills by replaying each factory line
    /// as a set command, then changes two values for the mimo model. A command with = stores its
    /// value and answers OK, while a bare name is read back as its label, a colon and the value.
    /// MWSTATUS builds its report from the stored network ID and mode number.
    /// </summary>
    public class Radio
    {
        // The values that the window's TX Init writes, and MWCRATE, MCUPMM2 and MUSBUPMM,
        // which it does not write but reads in its status loop.
        private static readonly string[] Factory =
        {
            "MNLAN=lan,EDIT,0,192.168.55.1,255.255.255.0,192.168.55.1",
            "MNLANDHCP=lan,1,192.168.55.100,150,720",
            "MNWAN=1",
            "MWBAND=1",
            "MWFREQ=76",
            "MWFREQ2400=36",
            "MWTXPOWER=30",
            "MWEXTADDR=1",
            "MWMCASTRT=0",
            "MWDISTANCE=30000",
            "MWRXDIV=0",
            "MWVMODE=0",
            "MWVRATE=7",
            "MWNETWORKID=HELLO",
            "MWMESHID=HELLO",
            "MWVENCRYPT=1,1234567890",
            "MWMDEG=1",
            "MWEMINF=0",
            "MWCRATE=0",
            "MCPS2=1",
            "MCBR2=13",
            "MCDF2=0",
            "MCDM2=0",
            "MCCT2=24",
            "MCMPS2=256",
            "MCNCDI2=0",
            "MCMTC2=0",
            "MCIPM2=3",
            "MCUPP2=192.168.55.2,20002,20002,10",
            "MCUPMM2=192.168.55.2,20002,20002,0.0.0.0,0.0.0.0",
            "MUSBPS=0,1",
            "MUSBBR=0,13",
            "MUSBDF=0,0",
            "MUSBFC=0,0",
            "MUSBDM=0,0",
            "MUSBCT=0,24",
            "MUSBMPS=0,256",
            "MUSBNCDI=0,0",
            "MUSBMTC=0,0",
            "MUSBIPM=0,3",
            "MUSBUPP=0,192.168.55.2,20003,20003,10",
            "MUSBUPMM=0,192.168.55.2,20003,20003,0.0.0.0,0.0.0.0",
            "MSMNAME=123",
            "MSCNTO=0",
            "MSSERVICE=2,0,22",
            "MSWEBUI=3",
            "MADISS=1,11152",
        };

        // Names whose answers carry the word that the window looks for.
        private static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
        {
            { "MWVRATE", "Video Rate" },
            { "MWBAND", "Channel bandwidth" },
            { "MWMDEG", "Mesh Path Agility Degree" },
            { "MWCRATE", "Auto Rate Ceiling" },
            { "MWEMINF", "EMI Interference detection" },
        };

        private static readonly string[] Modes = { "Master", "Slave", "Repeater", "Mesh" };

        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private readonly string unknown;   // the other model's command: always ERROR

        public Radio(bool mimo)
        {
            unknown = mimo ? "MWRXDIV" : "MWMIMO";
            foreach (string line in Factory)
                Answer("AT+" + line);
            if (mimo)
            {
                settings["MWFREQ"] = "4";
                settings["MWMIMO"] = "1,1";
            }
        }

        // The answer's lines to one command line, without the prompt.
        public string Answer(string line)
        {
            if (line == "AT&W")
                return "OK";
            if (!line.StartsWith("AT+", StringComparison.Ordinal))
                return "ERROR";
            string command = line.Substring(3);
            int eq = command.IndexOf('=');
            string name = eq < 0 ? command : command.Substring(0, eq);
            if (name == unknown)
                return "ERROR";
            if (eq >= 0)
            {
                settings[name] = command.Substring(eq + 1);
                return "OK";
            }
            if (name == "MWSTATUS")
                return Status() + "\r\nOK";
            string value;
            if (!settings.TryGetValue(name, out value))
                return "ERROR";
            string label;
            if (!Labels.TryGetValue(name, out label))
                label = name;
            return label + ": " + value + "\r\nOK";
        }

        private string Status()
        {
            string mode = settings["MWVMODE"];
            int m;
            if (int.TryParse(mode, out m) && m >= 0 && m < Modes.Length)
                mode = Modes[m];
            return "Network ID: " + settings["MWNETWORKID"] + "\r\n"
                + "Operation Mode: " + mode + "\r\n"
                + "SNR: 0 dB\r\n"
                + "RSSI: -100 dBm\r\n"
                + "Noise Floor: -100 dBm";
        }
    }
}
