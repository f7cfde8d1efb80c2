/*
 * Wraps Unity PlayerPrefs as a key-value store with string and JSON helpers, and keeps a
 * JSON-serialized Transactions list under one key. Awake publishes the singleton and then wipes
 * every stored key when a saved app version is present and differs from AppClient.AppVersion. Each
 * transaction method loads the whole list with GetTransactions, changes it, and writes it back
 * through Save, so every call is a read-modify-write of one string. The string Save, Get, Delete
 * and DeleteAll calls take a shared static lock.
 */
using SimpleJson;
using Assets.Casino.Scripts.Global;
using System;
using Assets.Casino.Scripts.Model;
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    public class Storage:MonoBehaviour
    {
        private const string _appVersionString="AppVersion";
        private const string _transactionKey = "TransactionKey";
        private static Storage instance=null;
        /// <summary>
        /// Static, so one lock object serves every Storage instance.
        /// </summary>
        private static System.Object _lock=new System.Object();
        public static Storage Instance
        {
            get{return instance;}
        }
        void Awake()
        {
            // instance must be set before the version check, because the next lines call through
            // Storage.Instance.
            instance=this;
            string savedAppVersion = Storage.Instance.Get(_appVersionString);
            // An empty stored version leaves storage untouched; e.g. a saved "1.2" with
            // AppClient.AppVersion "1.3" deletes every key.
            if(!string.IsNullOrEmpty(savedAppVersion) && !savedAppVersion.Equals(AppClient.AppVersion))
            {
                UnityEngine.Debug.Log("Delete " + savedAppVersion + " storage");
                Storage.Instance.DeleteAll();
            }
        }
        // Use this for initialization
        void Start()
        {
            
        }
        
        // Update is called once per frame
        void Update()
        {
            
        }

        public void Save(string key,string value)
        {
            lock(_lock)
            {
                PlayerPrefs.SetString(key,value);
            }
        }
        /// <summary>
        /// Forces PlayerPrefs to write to disk; neither Save overload calls it, so callers that
        /// need an immediate disk write call this afterwards.
        /// </summary>
        public void Persist()
        {
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Returns false and writes nothing when key is null or empty or json is null.
        /// </summary>
        public bool Save(string key,JsonObject json)
        {
            if(!string.IsNullOrEmpty(key) && json != null)
            {
                PlayerPrefs.SetString(key,SimpleJson.SimpleJson.SerializeObject(json));
                return true;
            }
            return false;
        }
        public void Delete(string key)
        {
            lock(_lock)
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
        public void DeleteAll()
        {
            lock(_lock)
            {
                PlayerPrefs.DeleteAll();
            }
        }
        /// <summary>
        /// Returns null when the key holds no text or parsing yields nothing; otherwise the parsed
        /// value is cast to JsonObject.
        /// </summary>
        public JsonObject GetJsonObject(string key)
        {
            object parsed=null;
            string serializedString = PlayerPrefs.GetString(key);
            if(!string.IsNullOrEmpty(serializedString))
            {
                SimpleJson.SimpleJson.TryDeserializeObject(serializedString,out parsed);
            } 
            return (parsed == null) ? null : (JsonObject)parsed;
        }
        public string Get(string key)
        {
            lock(_lock)
            {
                return PlayerPrefs.GetString(key);
            }
        }

        /// <summary>
        /// Converts the JSON into a Transaction, stamps goodType (default "shop"), appends it to
        /// the stored list and writes the whole list back.
        /// </summary>
        public void AddTransaction(JsonObject jsonObject,string goodType="shop")
        {
            Transactions transactions = GetTransactions();
            Transaction transaction = JsonHelper.DeserializeObject<Transaction>(jsonObject);
            transaction.goodType = goodType;
            transactions.transactionList.Add(transaction);
            string transactionStr = JsonHelper.SerializeObject (transactions);
            Save (_transactionKey, transactionStr);
        }
        /// <summary>
        /// Loads the list, lets Transactions handle the token, then saves the result through
        /// UpdateTransactions.
        /// </summary>
        public void MarkTransactionComplete (string token)
        {
            Transactions transactions = GetTransactions ();
            transactions.MarkTransactionComplete (token);
            UpdateTransactions (transactions);
        }
        /// <summary>
        /// Logs the stored count and returns whatever GetInCompleteTransaction picks from the list;
        /// nothing is written back.
        /// </summary>
        public Transaction GetTransaction()
        {
            Transactions transactions = GetTransactions ();
            Debug.Log ("Total transaction:" + transactions.transactionList.Count);
            return transactions.GetInCompleteTransaction ();
        }

        public void PutbackTransaction(string token)
        {
            Transactions transactions = GetTransactions ();
            transactions.PutbackTransaction (token);
            UpdateTransactions (transactions);
        }
        /// <summary>
        /// A null list is skipped rather than overwriting the stored value.
        /// </summary>
        private void UpdateTransactions(Transactions transactions)
        {
            if(transactions!=null)
            {
                string transactionStr = JsonHelper.SerializeObject (transactions);
                Save (_transactionKey, transactionStr);
            }
        }
        /// <summary>
        /// A missing or empty stored string yields a fresh empty Transactions, so callers get an
        /// object back even when nothing was saved.
        /// </summary>
        private Transactions GetTransactions()
        {
            Transactions transactions = null;
            string transactionStr = Get (_transactionKey);
            if (string.IsNullOrEmpty (transactionStr))
                transactions = new Transactions ();
            else 
                transactions = JsonHelper.DeserializeObject<Transactions> (transactionStr);
            return transactions;
        }
    }
}
