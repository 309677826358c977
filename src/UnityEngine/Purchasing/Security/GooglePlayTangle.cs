using System;
using System.Security.Cryptography;
using System.Security;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Purchasing.Security
{
public class GooglePlayTangle
{
    public GooglePlayTangle()
    {
    }

    private static byte[] data = System.Convert.FromBase64String("HUO5mbSo3xb0nFjEwT0t6sL0qVFCwc/A8ELBysJCwcHAXdV2g3OtEBQQyi+zV+Qi4Vu1Zl0H28fAv/+h2vlrRYmSqWp3SryAkQlb2muUAf9FcUmH9yGWiEn/286/iI8tbj9/iH0dpJM5OGdUxGSA5ro5wKT/GdHFTjJAoZUxRV05Jfqa5sfUxDl5USz75ZOS3Gq1NsyfHmFZhoqbNuLreNYQRnL6IAj8k9/lWUHFdDoSebxl8ELB4vDNxsnqRohGN83BwcHFwMO9VJbOgGiMQhto89EquFLjIUCfAq584QwfgqN2XhShCOHPFu/HO+NIIlP7lU9z22g0c9GoEDObrHOXkVwd0iSFWqTtX2a7Vea4YIDmsV48bFozxblKd2d6pcLDwcDB");
    private static int[] order = new int[] { 12,1,4,7,11,5,9,13,9,12,10,11,12,13,14 };
    private static int key = 192;

        public static byte[] Data() {
        	// Repeats the work on each call, because no result is stored here.
        	return Obfuscator.DeObfuscate(data, order, key);
        }
}
}
