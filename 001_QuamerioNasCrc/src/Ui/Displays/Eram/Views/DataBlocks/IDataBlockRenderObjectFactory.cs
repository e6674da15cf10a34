/*
 * Builds one render object per data block kind, with the overload picked at compile time from the
 * argument's static type; CreateRdbRo makes a separate RDB render object from an Fdb.
 */
using Ninject;
using Ninject.Parameters;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public interface IDataBlockRenderObjectFactory
{
    UnpairedLdbRenderObject CreateDataBlockRo(UnpairedLdb unpairedLdb);

    PairedLdbRenderObject CreateDataBlockRo(PairedLdb pairedLdb);

    FdbRenderObject CreateDataBlockRo(Fdb fdb);

    CdbRenderObject CreateDataBlockRo(Cdb cdb);

    RdbRenderObject CreateRdbRo(Fdb fdb);
}
