// Stand-in for the SimpleSQL Unity asset (SimpleSQLManager) over a real SQLite file through sqlite-net; src's [PrimaryKey]/[Indexed] are sqlite-net's own (aliases in src/Program.csproj).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        public string databaseFile = "program.db";

        SQLiteConnection connection;

        public string DatabasePath
        {
            get
            {
                string name = string.IsNullOrEmpty(databaseFile) ? "program.db" : databaseFile;
                return Path.Combine(Application.persistentDataPath, name);
            }
        }

        SQLiteConnection Db
        {
            get
            {
                if (connection == null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
                    connection = new SQLiteConnection(DatabasePath);
                }
                return connection;
            }
        }

        public int CreateTable<T>()
        {
            return (int)Db.CreateTable<T>();
        }

        public int Execute(string query, params object[] args)
        {
            return Db.Execute(query, args);
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return Db.Query<T>(query, args);
        }

        public int InsertAll(IEnumerable objects)
        {
            return Db.InsertAll(objects);
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        public void Dispose()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        void OnDestroy()
        {
            Dispose();
        }
    }
}
