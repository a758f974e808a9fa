/*
 * Time supplies the current time from an NTP server, falls back to the local UTC clock, and stops
 * asking the network after the first failure or timeout. ZooCultureInfo wraps a CultureInfo
 * limited to a fixed set of language IDs, and any other ID becomes US English.
 */
#pragma warning disable CS1591

using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.UI;

namespace ZooCommon
{
    static class Time
    {
        /// <summary>
        /// Shared by all callers; once set to false it is never reset, so every later call uses the
        /// local clock for the rest of the process.
        /// </summary>
        static bool NtpServersResponding = true;

        /// <summary>
        /// Returns the worker's result if it finishes before the delay, otherwise throws
        /// TimeoutException while the worker keeps running in the background.
        /// </summary>
        static T RunFuncWithTimeout<T>(Func<T> func, TimeSpan timeout)
        {
            Task timeoutTask = Task.Delay(timeout);
            Task<T> workerTask = Task.Run(func);

            try
            {
                Task.WaitAny(timeoutTask, workerTask);

                if (workerTask.IsCompleted)
                    return workerTask.Result;

                throw new TimeoutException();
            }
            catch (TimeoutException e)
            { 
                throw e; // Re-throw to allow external catch clause
            }
            catch (Exception e)
            {
                // Result wraps the worker's failure in an AggregateException, so the inner
                // exception is rethrown.
                throw e.InnerException; // Re-throw to allow outside catch clause handling
            }
        }

        static System.DateTime GetNowUsingNtp()
        {
            // The format of an NTP response can be found here:
            // http://www.ietf.org/rfc/rfc1305.txt

            try
            {
                var ntpData = new byte[48];
                // 0x1B sets leap indicator 0, version 3 and mode 3 (client) in the first byte of
                // the 48-byte NTP packet; the same buffer then receives the reply.
                ntpData[0] = 0x1B;

                var address = new System.Net.IPEndPoint(System.Net.Dns.GetHostEntry("pool.ntp.org").AddressList[0], 123);

                using (var socket = new System.Net.Sockets.Socket(
                    System.Net.Sockets.AddressFamily.InterNetwork,
                    System.Net.Sockets.SocketType.Dgram,
                    System.Net.Sockets.ProtocolType.Udp
                ))
                {
                    // Send and receive each give up after 3 seconds, which stays below the
                    // 5-second limit set in NtpDateTimeNow.
                    socket.ReceiveTimeout = 3000;
                    socket.SendTimeout = 3000;

                    socket.Connect(address);
                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                    socket.Close();
                }

                // Bytes 40 to 47 hold the transmit timestamp as big-endian 32-bit seconds and a
                // 32-bit fraction since 1900. For example, a fraction of 0x80000000 adds 500 ms.
                ulong integerPart = ((ulong)ntpData[40]) << 24 | ((ulong)ntpData[41]) << 16 | ((ulong)ntpData[42]) << 8 | ntpData[43];
                ulong fractionalPart = ((ulong)ntpData[44]) << 24 | ((ulong)ntpData[45]) << 16 | ((ulong)ntpData[46]) << 8 | ntpData[47];

                var milliseconds = (integerPart * 1000) + ((fractionalPart * 1000) / 0x100000000L);

                // The result counts from 1 January 1900 and is UTC time, though its Kind is
                // Unspecified.
                var ntpDateTime = new DateTime(1900, 1, 1);
                ntpDateTime = ntpDateTime.AddMilliseconds((long)milliseconds);

                return ntpDateTime;
            }
            catch
            {
                NtpServersResponding = false;
                return DateTime.UtcNow;
            }
        }

        internal static System.DateTime NtpDateTimeNow()
        {
            
            try
            {
                if (NtpServersResponding)
                {
                    // A 5-second timeout or any other failure lands in the catch below, which
                    // disables NTP for later calls.
                    return RunFuncWithTimeout(GetNowUsingNtp, TimeSpan.FromSeconds(5));
                }
                else
                {
                    return DateTime.UtcNow;
                }
            }
            catch
            {
                NtpServersResponding = false;
                return DateTime.UtcNow;
            }
            
        }
    }

    // In testing, we wanted to be able to cycle through more than just the two fallback languages
    // we regularly get a couple back.
    // So adding this.
    public class ZooCultureInfo
    {
        public ZooCultureInfo()
        {
            SetCulture(1033);
        }

        public ZooCultureInfo(int culture)
        {
            SetCulture(culture);
        }

        System.Globalization.CultureInfo m_culture_info;

        public void SetCulture(int culture)
        {
            // IDs not listed fall back to 1033. For example, SetCulture(1049) yields US English.
            switch (culture)
            {
                case 1028: //TRA:Traditional Chinese
                case 1029: //CSY:Czech 
                case 1031: //DEU:German
                case 1033: //ENU:US English
                case 1034: //ESN:Spanish 
                case 1036: //FRA:French
                case 1040: //ITA:Italian
                case 1041: //JPN:Japanese
                case 1042: //KOR:Korean
                case 1045: //PLK:Polish
                case 2052: //SCHN:Simplified Chinese
                case 3082: //ESM:Spanish Modern
                    break;
                default:
                    culture = 1033;
                    break;
            }
            m_culture_info = new System.Globalization.CultureInfo(culture);
        }

        public System.Globalization.CultureInfo Culture => m_culture_info; 

        /// <summary>
        /// Reports the ID actually applied, which can differ from the one passed to SetCulture.
        /// </summary>
        public int LCID => m_culture_info.LCID; 
    }
}
