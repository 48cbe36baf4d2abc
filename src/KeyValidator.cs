/*
 * Checks a password by transforming it with a keystream built from the constant salt, then
 * comparing the result byte for byte against a stored array. MatchesKey is the public entry and
 * the other two methods are its helpers.
 */
using UnityEngine;
using System.Text;

public class KeyValidator : MonoBehaviour
{
    private const string salt = "QUARETEC";
    /// <summary>
    /// This array holds 26 bytes, so only input producing 26 output bytes can match.
    /// </summary>
    private readonly byte[] expectedHash = new byte[] {
57,244,117,200,213,87,194,195,164,100,103,63,19,79,137,70,201,24,163,129,237,210,5,19,35,21    };

    public bool MatchesKey(string password)
    {
        var hashed = RC4Encrypt(password, salt);
        return CompareArrays(hashed, expectedHash);
    }


    private byte[] RC4Encrypt(string key, string salt)
    {
        const int SBOX_SIZE = 256;

        int saltLength = salt.Length;
        int keyLength = key.Length;

        var s = System.Text.Encoding.UTF8.GetBytes(key);
        var message = new byte[keyLength];

        int index1, index2;

        byte[] sBox = new byte[SBOX_SIZE];

        for (int L = 0; L < SBOX_SIZE; L++)
        {
            sBox[L] = (byte)L;
        }

        index1 = 0;
        for (int L = 0; L < SBOX_SIZE; L++)
        {
            // The salt characters repeat every saltLength steps while shuffling the 256-entry
            // table.
            index1 = (index1 + sBox[L] + salt[L % saltLength]) % SBOX_SIZE;

            byte temp = sBox[L];
            sBox[L] = sBox[index1];
            sBox[index1] = temp;
        }

        index1 = 0;
        index2 = 0;
        // Each step advances both indices and swaps their entries. It then XORs one input byte
        // with the swapped entries' sum mod 256, so the output has one byte per character of key.
        for (int L = 0; L < keyLength; L++)
        {
            index1 = (index1 + 1) % SBOX_SIZE;
            index2 = (index2 + sBox[index1]) % SBOX_SIZE;

            byte temp = sBox[index1];
            sBox[index1] = sBox[index2];
            sBox[index2] = temp;

            byte tt = (byte)((sBox[index1] + sBox[index2]) % SBOX_SIZE);
            message[L] = (byte)(s[L] ^ tt);
        }

        return message;
    }

    private bool CompareArrays(byte[] a, byte[] b)
    {
        // A length mismatch fails at once; otherwise the loop stops at the first differing byte.
        if (a.Length != b.Length)
            return false;

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
                return false;
        }

        return true;
    }
}
