/*
 * Represents an account with id, user name, password, display and language settings, trial start,
 * admin flag, two-factor channel and last two-factor connect time, plus its Subscription. The copy
 * constructor, Equals and GetHashCode each walk the same eleven properties. The subscription is
 * compared and hashed through Subscription's own value-based overrides. Keep all three in step
 * when adding a property.
 */
using System;
using System.Collections.Generic;

namespace Common.Types
{
    public class User
    {
        private int _id;

        private Subscription _subscription;

        private bool _isAdmin;

        private string _twoFAChannel;

        public int Id { get => _id; set => _id = value; }

        public string UserName { get => _userName; set => _userName = value; }

        public string Password { get => _password; set => _password = value; }

        public string SharerInfoTemplate { get => _sharerInfoTemplate; set => _sharerInfoTemplate = value; }

        public string Language { get => _language; set => _language = value; }

        public string DisplayName { get => _displayName; set => _displayName = value; }

        public DateTime TrialStartedAt { get => _trialStartedAt; set => _trialStartedAt = value; }

        public Subscription Subscription { get => _subscription; set => _subscription = value; }

        public bool IsAdmin { get => _isAdmin; set => _isAdmin = value; }

        public string TwoFAChannel { get => _twoFAChannel; set => _twoFAChannel = value; }

        public DateTime TwoFALastConnectAt { get => _twoFALastConnectAt; set => _twoFALastConnectAt = value; }

        private string _userName = string.Empty;

        private string _password = string.Empty;

        private string _sharerInfoTemplate = string.Empty;

        private string _language = string.Empty;

        private string _displayName = string.Empty;

        private DateTime _trialStartedAt = DateTime.MinValue;

        private DateTime _twoFALastConnectAt = DateTime.MinValue;

        /// <summary>
        /// Builds a copy of another user. A null source returns at once and leaves every property
        /// at its default, including a null Subscription.
        /// </summary>
        public User(User user)
        {
            if (user == null)
            {
                return;
            }

            Id = user.Id;
            UserName = user.UserName;
            Password = user.Password;
            SharerInfoTemplate = user.SharerInfoTemplate;
            Language = user.Language;
            DisplayName = user.DisplayName;
            TrialStartedAt = user.TrialStartedAt;
            // The subscription is cloned rather than shared, so edits to the copy's subscription
            // do not reach the source. A null source subscription becomes a new Subscription
            // filled with defaults.
            Subscription = new Subscription(user.Subscription);
            IsAdmin = user.IsAdmin;
            TwoFAChannel = user.TwoFAChannel;
            TwoFALastConnectAt = user.TwoFALastConnectAt;
        }

        public User()
        {
        }

        /// <summary>
        /// Compares all eleven properties, with strings using ordinal ==. The subscription goes
        /// through EqualityComparer, which handles null on either side and otherwise calls
        /// Subscription.Equals. As a result, two users holding separate but identical subscriptions
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            User user = obj as User;
            return user != null &&
                   Id == user.Id &&
                   UserName == user.UserName &&
                   Password == user.Password &&
                   SharerInfoTemplate == user.SharerInfoTemplate &&
                   Language == user.Language &&
                   DisplayName == user.DisplayName &&
                   TrialStartedAt == user.TrialStartedAt &&
                   EqualityComparer<Subscription>.Default.Equals(Subscription, user.Subscription) &&
                   IsAdmin == user.IsAdmin &&
                   TwoFAChannel == user.TwoFAChannel &&
                   TwoFALastConnectAt == user.TwoFALastConnectAt;
        }

        /// <summary>
        /// Hashes the same properties in the same order as Equals, and the arithmetic wraps
        /// silently on overflow. Null strings and a null subscription contribute 0. Every property
        /// is settable, so a user changed after being placed in a hash-based collection can no
        /// longer be found there.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 753635117;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SharerInfoTemplate);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Language);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DisplayName);
            hashCode = hashCode * -1521134295 + TrialStartedAt.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Subscription>.Default.GetHashCode(Subscription);
            hashCode = hashCode * -1521134295 + IsAdmin.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TwoFAChannel);
            hashCode = hashCode * -1521134295 + TwoFALastConnectAt.GetHashCode();
            return hashCode;
        }
    }
}
