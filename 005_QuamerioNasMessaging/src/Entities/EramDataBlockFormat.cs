/*
 * Four data block formats, numbered zero to three in declaration order.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum EramDataBlockFormat
{
    UnpairedLdb,
    PairedLdb,
    Fdb,
    Cdb
}
