/*
 * Wraps one SQLite async connection that holds a TimeLog table and a TimeRecord table, and offers
 * insert, update, delete and query calls for both. Each method hands back the connection's task
 * without awaiting it, so errors surface wherever the caller awaits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TimeInOffice.Models;
using SQLite;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TimeInOffice.Data
{
    public class WorkingTimeHistoryItemDatabase
    {
        readonly SQLiteAsyncConnection database;

        public WorkingTimeHistoryItemDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            // This blocks until both tables exist, so every method below can assume they are
            // there, but a constructor called on the UI thread waits for that work.
            CreateTable();
        }
        void CreateTable()
        {
            database.CreateTablesAsync<TimeLog, TimeRecord>().Wait();
        }
        public Task<List<TimeRecord>> GetItemsAsync()
        {
            return database.Table<TimeRecord>().ToListAsync();
        }

        public Task<List<TimeRecord>> GetItemAsync(string id)
        {
            // Matches records whose dateOnly string equals id exactly, so id must be written in
            // the same format that was stored.
            return database.Table<TimeRecord>().Where(i => i.dateOnly == id).ToListAsync();
        }
        public Task<TimeRecord> GetItemAsyncById(int id)
        {
            return database.Table<TimeRecord>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public Task<TimeRecord> GetRecentIn()
        {
            // datetime is a string, so "most recent" means the highest value in string order,
            // which follows time order only when the stored format sorts that way.
            return database.Table<TimeRecord>().Where(i => i.inorout == "In").OrderByDescending(i => i.datetime).FirstOrDefaultAsync();
        }
        public Task UpdateItemAsyncById(TimeRecord timeRecord)
        {
            return database.UpdateAsync(timeRecord);
        }

        public Task<TimeRecord> GetRecentOut()
        {
            return database.Table<TimeRecord>().Where(i => i.inorout == "Out").OrderByDescending(i => i.datetime).FirstOrDefaultAsync();
        }

        public Task<int> SaveItemAsync(TimeRecord item)
        {
            return database.InsertAsync(item);
        }
        public Task<int> DeleteItemAsync(TimeRecord item)
        {
            return database.DeleteAsync(item);
        }

        public Task<int> SaveTimeLog(TimeLog obj)
        {
            return database.InsertAsync(obj);
        }

        public Task<int> DeleteTimeLog(TimeLog obj)
        {
            return database.DeleteAsync(obj);
        }
        public Task UpdateTimeLog(TimeLog obj)
        {
            return database.UpdateAsync(obj);
        }
        public Task<TimeLog> GetTimeLogById(int _id)
        {
            return database.Table<TimeLog>().Where(i => i.Id == _id).FirstOrDefaultAsync();
        }

        public Task<List<TimeLog>> GetAllTimeLogs()
        {
            return database.Table<TimeLog>().ToListAsync();
        }

        public Task<TimeLog> GetLastTimeLog()
        {
            DateTime MinValue = DateTime.MinValue;
            // An open session has an InTime set but OutTime still at MinValue. This returns the
            // one with the highest Id, or null if no session is open.
            return database.Table<TimeLog>().Where(i => i.InTime != MinValue && i.OutTime == MinValue).OrderByDescending(j => j.Id).FirstOrDefaultAsync();
        }

    }
}
