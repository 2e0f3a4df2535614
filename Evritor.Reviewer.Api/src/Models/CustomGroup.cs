/*
 * Carries a custom group's name, channels, message types, site and batch scope, and turns them
 * into a domain Group marked as custom and not deleted.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Evritor.Reviewer.Api.Models
{
    public class CustomGroup : ValidatedModel
    {
        /// <summary>
        /// Allows only letters, digits, +, /, = and -; the RegularExpression attribute treats a
        /// null GroupId as valid.
        /// </summary>
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        [Payload("groupId")]
        public string GroupId { get; set; }

        [Required]
        [Payload("groupName")]
        public string Name { get; set; }

        [Required]
        public List<string> Channels { get; set; }

        public List<string> MessageTypes { get; set; }

        public string SiteId { get; set; }

        public BatchScope BatchScope { get; set; }

        /// <summary>
        /// Each channel string becomes a ChannelDescription, and a null MessageTypes becomes an
        /// empty list, while a null Channels makes Select throw.
        /// </summary>
        public Group ToDomainModel()
        {
            return new Group
            {
                GroupName = Name,
                Channels = Channels.Select(x => new ChannelDescription(x)).ToList(),
                MessageTypes = MessageTypes?.ToList() ?? new List<string>(),
                Deleted = false,
                IsCustomGroup = true,
                GroupId = GroupId,
                SiteId = SiteId,
                BatchScope = BatchScope,
            };
        }
    }
}
