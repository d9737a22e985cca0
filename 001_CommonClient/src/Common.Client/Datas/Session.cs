using Newtonsoft.Json;
using System;

namespace Common.Client
{
    public class Session
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public int State { get; set; }
        public string StationName { get; set; }
        public string ClientName { get; set; }
        public TimeSpan SessionDuration { get; set; }
        public bool Selected { get; set; }

        [JsonIgnore]
        public bool IsRDP
        {
            get { return Id > 0 && !IsConsole; }
        }
        [JsonIgnore]
        public bool IsConsole
        {
            get { return StationName == lang.bl.뇚뇫(); }
        }
        [JsonIgnore]
        public bool IsActive
        {
            get { return State == 0; }
        }

        public Session() { }
        public Session(int id, string userName, string domain, int state, string stationName,
            string clientName, TimeSpan sessionDuration, bool selected = false)
        {
            Id = id;
            UserName = userName;
            Domain = domain;
            State = state;
            StationName = stationName;
            ClientName = clientName;
            SessionDuration = sessionDuration;
            Selected = selected;
        }
    }
}
