using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models
{
    /// <summary>
    /// Расписание работы точки по дням недели
    /// </summary>
    public class WorkTimeEntity
    {
        /// <summary>
        /// День недели.
        /// От понедельника к воскресенью - 0-6.
        /// </summary>
        [JsonProperty("week_day")]
        public int WeekDay { get; set; }
        
        /// <summary>
        /// Время начала работы точки
        /// </summary>
        [JsonProperty("time_start")]
        public DateTime TimeStart { get; set; }
        
        /// <summary>
        /// Время окончания работы точки
        /// </summary>
        [JsonProperty("time_end")]
        public DateTime TimeEnd { get; set; }
        
        /// <summary>
        /// Признак работы в этот день.
        /// Если не в работе, <see cref="TimeStart"/> и <see cref="TimeEnd"/> значения не имеют
        /// </summary>
        [JsonProperty("is_work")]
        public bool IsWork { get; set; }
    }

    /// <summary>
    /// Расписание работы точки
    /// </summary>
    public class WorkTimes
    {
        /// <summary>
        /// Обычное расписание
        /// </summary>
        public ICollection<WorkTimeEntity> Regular { get; set; }
        
        /// <summary>
        /// Специальное расписание
        /// </summary>
        public ICollection<WorkTimeEntity> Special { get; set; }
    }
}
