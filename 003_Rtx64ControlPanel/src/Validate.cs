/*
 * Checks user-entered network and PCI location strings. A normal return means the input is
 * accepted; rejected input throws a plain Exception carrying a message that quotes the input. Each
 * public method builds its message and delegates to one of three shared checkers. The IPv4 checker
 * serves addresses, gateways and netmasks alike. The PCI checker parses the text by hand.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;

namespace Rtx64ControlPanel
{
   public class Validate
   {
      public static void ValidateIpV6Address(string ip)
      {
         ValidateIpV6Common(ip, string.Format("Invalid Ipv6 address '{0}'!", ip));
      }

      private static void ValidateIpV6Common(string ip, string message)
      {
         if (string.IsNullOrEmpty(ip))
            throw new Exception(message);

         // The word "auto", in any letter case, is accepted without parsing.
         if (string.Compare(ip, "auto", StringComparison.CurrentCultureIgnoreCase) == 0)
            return;

         IPAddress address;
         var validated = IPAddress.TryParse(ip, out address);
         if (validated && address != null)
            validated = address.AddressFamily == AddressFamily.InterNetworkV6;

         if (validated)
            return;

         throw new Exception(message);
      }

      public static void ValidateIpV4Address(string ip)
      {
         ValidateIpV4Common(ip,
                            string.Format(
                                          "Invalid Ipv4 address '{0}'.\nMust in the format ###.###.###.###\nwhere each field must be in the range 0 - 255.",
                                          ip));
      }

      public static void ValidateGateway(string ip)
      {
         ValidateIpV4Common(ip,
                            string.Format(
                                          "Invalid Gateway '{0}'\nMust in the format ###.###.###.###\nwhere each field must be in the range 0 - 255.",
                                          ip));
      }

      public static void ValidateNetMask(string ip)
      {
         ValidateIpV4Common(ip,
                            string.Format(
                                          "Invalid Netmask '{0}'\nMust in the format ###.###.###.###\nwhere each field must be in the range 0 - 255.",
                                          ip));
      }

      private static void ValidateIpV4Common(string ip, string message)
      {
         if (string.IsNullOrEmpty(ip))
         {
            throw new Exception(message);
         }

         // Requiring exactly four dot-separated parts rejects the short forms that
         // IPAddress.TryParse would accept, such as "10.1".
         var success = ip.Split('.').Length == 4;

         IPAddress address = null;
         if (success)
         {
            success = IPAddress.TryParse(ip, out address);
         }
         if (success)
         {
            // Reached only after a successful parse, so address is non-null here.
            success = address.AddressFamily == AddressFamily.InterNetwork;
         }

         if (success)
         {
            return;
         }

         throw new Exception(message);
      }

      public static void ValidatePciLocation(string pciLocation)
      {
         ValidatePciLocationCommon(pciLocation,
                            string.Format(
                                          "Invalid Pci location '{0}'.\nMust in the format ###;###;###\nwhere each field must be in the range 0 - 255.",
                                          pciLocation));
      }
      private static void ValidatePciLocationCommon(string pciLocation, string message)
      {
         var success = false;
         if (string.IsNullOrEmpty(pciLocation))
         {
            throw new Exception(message);
         }

         // Exactly three semicolon-separated fields are required. "0;31;7" passes, "0;256;7" fails
         // on its range, "1;a;2" fails the digit check and "1;;2" fails the length check.
         var array = pciLocation.Split(';');

         if (array.Length == 3)
         {
            success = true;
            foreach (var part in array)
            {
               if ((part.Length < 1) || (part.Length > 3))
               {
                  success = false;
               }
               else if (part.Any(ch => (ch < '0') || (ch > '9')))
               {
                  success = false;
               }
               if (!success)
               {
                  break;
               }
               // success is cleared for each field and set again only when its value is below 256.
               // The loop therefore ends with success true only if every field passed.
               success = false;

               uint num;
               if (!uint.TryParse(part, out num))
               {
                  break;
               }

               if (num < 256)
               {
                  success = true;
               }
               if (!success)
               {
                  break;
               }
            }
         }
         if (success)
         {
            return;
         }
         throw new Exception(message);
      }
   }
}
