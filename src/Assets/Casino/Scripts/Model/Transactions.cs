/*
 * Keeps a list of purchase transactions matched by receipt token, ignoring case. Callers can mark
 * one complete, fetch the first one still pending, or move one to the back of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Casino.Scripts.Model
{
    public class Transactions
    {
        public List<Transaction> transactionList { get; set; }

        public Transactions()
        {
            transactionList = new List<Transaction>();
        }

        public void MarkTransactionComplete(string token)
        {
            foreach (Transaction transaction in transactionList.Where(t => t.receiptToken.Equals(token, StringComparison.OrdinalIgnoreCase)))
            {
                transaction.complete = true;
                // Only the first match is marked; a token with no match changes nothing.
                break;
            }
        }

        public Transaction GetInCompleteTransaction()
        {
            // Returns null when the list is empty or every transaction is complete.
            return transactionList.FirstOrDefault(transaction => transaction.complete == false);
        }

        public void PutbackTransaction(string token)
        {
            int index = -1;
            for (int i = 0; i < this.transactionList.Count; i++)
            {
                if (this.transactionList[i].receiptToken.Equals(token, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return;
            }
            // Moving the match to the end lets GetInCompleteTransaction reach other pending
            // entries first; for example, [A, B, C] with A's token becomes [B, C, A].
            var transaction = transactionList[index];

            transactionList.RemoveAt(index);
            transactionList.Add(transaction);
        }
    }
}
