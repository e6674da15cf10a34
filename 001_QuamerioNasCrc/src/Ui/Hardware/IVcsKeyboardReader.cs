/*
 * Three presence flags for Stars, Eram and Ksd keyboards, plus an Initialize method.
 */
namespace Quamerio.Nas.Crc.Ui.Hardware;

public interface IVcsKeyboardReader
{
    bool IsStarsKeyboardPresent { get; }
    bool IsEramKeyboardPresent { get; }
    bool IsKsdKeyboardPresent { get; }

    void Initialize();
}
