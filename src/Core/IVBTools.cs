/*
 * Contract for a paired string transform, where Decrypt reverses Encrypt.
 */
namespace zenlera.Vending.Core
{
    public interface IVBTools
    {
        string Decrypt(string _str);
        string Encrypt(string _str);
    }
}
