/*
 * Collects transferred punch records with source and destination totals, overall and for today;
 * the list starts empty, so callers can add without a null check.
 */
using MachineApp.Models;
using System.Collections.Generic;

namespace MachineApp.Models
{
    public class TimePureDataTransferResult
    {

        public double TotalTransactionSourceCount { get; set; }
        public int TotalTransactionTodaySourceCount { get; set; }

        public int TotalTransactionCount { get; set; }
        public int TotalTransactionTodayCount { get; set; }

        public List<TimePureDataTransferModel> MachineInfos { get; set; } = new List<TimePureDataTransferModel>();
    }
}
