using System;
using System.Security.Cryptography;
using System.Security;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Purchasing.Security
{
public class AppleTangle
{
    public AppleTangle()
    {
    }

    /// <summary>
    /// Decoded from Base64 once, during static initialization. A malformed string here would make
    /// the type fail to initialize, rather than fail inside Data.
    /// </summary>
    private static byte[] data = System.Convert.FromBase64String("Iq06Y5iZlwWcJraBueNCq5pM9YHF8vv+9vn08rf4+bfj//7kt/Ty5fAYnyO3YFw7u7f45yGolqcbINRYu7f08uXj/vH+9Pbj8rfn+Pv+9O7587f0+Pnz/uP++Pnkt/jxt+Lk8rGns5GUwpOchIrW5+f78rfU8uXj5/vyt9Ty5eP+8f709uP++Pm31uK39vnzt/Ty5eP+8f709uP++Pm357inFlSRn7yRlpKSkJWVpxYhjRYkP0vptaJdskJOmEH8QzWztIZgNjsVlpeRnr0R3xFg9POSlqcWZae9kbf48bfj//K34//y+bf25+f7/vT2k5GElcLEpoSnhpGUwpOdhJ3W5+cpY+QMeUXzmFzu2KNPNalu72j8X5+8kZaSkpCVloGJ/+Pj5+StuLjgV/Sk4GCtkLvBfE2YtplNLeSO2CLtpxWW4aeZkZTCipiWlmiTk5SVlr0R3xFgmpaWkpKXp/WmnKeekZTCF4O8R/7QA+GeaWP8GrnXMWDQ2ujl9vTj/vTyt+Tj9uPy+vL54+S5p+P+8f709uPyt/Xut/b57rfn9uXjpKHNp/WmnKeekZTCk5GElcLEpoTn+/K3xfj447fU1qeJgJqnoaejpf7x/vT24/74+bfW4uP/+OX+4+6mqrHwtx2k/WCaFVhJfDS4bsT9zPPeT+EIpIPyNuADXrqVlJaXljQVlrN1fEYg50iY0nawXWb673pwIoCATqHoVhDCTjAOLqXVbE9C5gnpNsXo1j8PbkZd8Quz/IZHNCxzjL1UiPX78rfk4/b58/bl87fj8uX65Lf2GOQW91GMzJ64BSVv099n968JgmKIEhQSjA6q0KBlPgzXGbtDJgeFT16O5WLKmULoyAxlspQtwhjayppmJqfPe82TpRv/JBiKSfLkaPDJ8iuIBkyJ0Md8knrJ7hO6fKE1wNvCe5/JpxWWhpGUwoq3kxWWn6cVlpOnmpGevRHfEWCalpaSkpeUFZaWl8u51zFg0Nron8mniJGUwoq0k4+ngZgKqmS83r+NX2lZIi6ZTsmLQVyqoQ7buu8gehsMS2TgDGXhReCn2Fb78rfe+fS5prGns5GUwpOchIrW55GnmJGUwoqElpZok5KnlJaWaKeK7rf25OTi+vLkt/b09PLn4/b59PI8NOYF0MTCVji41iRvbHTnWnE02yCMKgTVs4W9UJiKIdoLyfRf3BeAkpeUFZaYl6cVlp2VFZaWl3MGPp4CCe2bM9AczEOBoKRcU5jaWYP+RtLpiNv8xwHWHlPj9ZyHFNYQpB0WzjCSnuuA18GGieNEIBy0rNA0QviBp4ORlMKTlISa1ufn+/K3xfj44/OitILcgs6KJANgYQsJWMctVs/H4//45f7j7qaBp4ORlMKTlISa1ue31NanFZa1p5qRnr0R3xFgmpaWluDgufbn5/vyufT4+rj25+f78vT2oqWmo6ekoc2AmqSip6WnrqWmo6enhpGUwpOdhJ3W5+f78rfe+fS5phyOHklu3PtikDy1p5V/j6lvx55EkZTCipmTgZODvEf+0APhnmlj/BqnFZMspxWUNDeUlZaVlZaVp5qRnpB76q4UHMS3RK9TJigN2J38aLxrxz0dQk1za0eekKAn4uK2");
    /// <summary>
    /// The 61 entries are passed unchanged alongside data and key. The three values belong
    /// together, so replacing the payload without the matching table and key changes what Data
    /// returns.
    /// </summary>
    private static int[] order = new int[] { 23,38,21,44,43,10,43,45,37,54,34,41,21,50,35,57,28,38,32,46,39,37,43,41,56,27,53,58,38,42,55,49,46,53,57,53,47,49,43,48,44,42,44,56,59,53,46,58,52,49,52,57,52,58,58,58,56,58,59,59,60 };
    private static int key = 151;

        public static byte[] Data() {
        	return Obfuscator.DeObfuscate(data, order, key);
        }
}
}
