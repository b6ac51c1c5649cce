/*
 * A persisted user account holding sign-in data, role and status, personal and address details,
 * camera serials, profile images and an optional organization profile. Members are virtual so
 * NHibernate can proxy them for lazy loading. DisplayName is computed and not stored, and the
 * constructor initializes only the serial list.
 */
using System;
using System.Collections.Generic;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Account : EntityBase<Account>
    {
        public virtual string Username { get; set; }
        
        public virtual string Password { get; set; }
        
        public virtual UserRole Role { get; set; }
        
        public virtual DateTime CreationTime { get; set; }
        
        public virtual AccountStatus Status { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Email { get; set; }
        public virtual string Phone { get; set; }
        public virtual string Title { get; set; }
        public virtual string Organization { get; set; }
        public virtual string GraduatedFrom { get; set; }
        public virtual int? GraduationYear { get; set; }
        public virtual string Address { get; set; }
        public virtual string District { get; set; }
        public virtual string City { get; set; }
        public virtual string County { get; set; }
        public virtual string Country { get; set; }
        public virtual string PendingNewEmail { get; set; }

        /// <summary>
        /// Holds bare serial strings, not Camera entities. It starts empty, so callers can add to
        /// it on a new account without a null check.
        /// </summary>
        public virtual ICollection<string> CameraSerials { get; set; }
        public virtual string Description { get; set; }

        public virtual ProfileImage CurrentProfileImage { get; set; }

        /// <summary>
        /// Unlike CameraSerials, this collection is not created by the constructor, so it is null
        /// on a newly constructed account.
        /// </summary>
        public virtual ICollection<ProfileImage> ProfileImages { get; set; }

        #region Organization
        // these are part of the account; but it is only currently used when the account role is an organization

        public virtual string OrganizationEmail { get; set; }

        public virtual string OrganizationPostalCode { get; set; }

        public virtual string OrganizationDescription { get; set; }

        public virtual string OrganizationPhone { get; set; }

        public virtual string OrganizationCity { get; set; }

        public virtual string OrganizationCountry { get; set; }

        public virtual string OrganizationWebSiteUrl { get; set; }

        public virtual string OrganizationWebSiteShortName { get; set; }
        #endregion

        /// <summary>
        /// Recomputed on each read. A null part becomes empty text, so an account with only a first
        /// name gets a trailing space.
        /// </summary>
        public virtual string DisplayName => FirstName + " " + LastName;

        public Account()
        {
            CameraSerials = new List<string>();
        }
    }
}
