/*
 * Callback type taking a StorageContainerIO and an untyped object, returning bool.
 */
using Prilerel.GameObjects;

namespace Prilerel.IO
{
    public delegate bool StorageContainerCallBack(StorageContainerIO sc, object obj);
}
