/*
 * Declares a data source that turns SQL text into an OLE DB command.
 */
namespace Library
{
   public interface IDatabase
   {
      System.Data.OleDb.OleDbCommand Query(string sql);
   }
}
