/*
 * Builds the list of groups a user may see for a site selection, then fills each group's channels
 * with display properties. Groups are loaded once, filtered by the site argument and by whether
 * the user holds the "canmanageuserviews" role, and the filtered records are changed in place. For
 * each remaining group, point properties come from the first segment of its time range and extra
 * channel properties come from a separate per-group lookup. Both steps run only when that group
 * has at least one segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        public async Task<List<GroupRecord>> GetAvailableGroupsForUser(string siteId, ReviewerUser user)
        {
            if (user == null) throw new ArgumentNullException("Missing argument");

            var list = new List<GroupRecord>();
            var groupsRecords = await _elasticGroupData.GetGroups().ConfigureAwait(false);

            bool userCanManageUserViews = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);

            // With the role, "all" or an empty site returns every group. Without the role, "all"
            // and "none" are not special and go to the specific-site branch as ordinary site ids.
            if ((siteId == "all" || string.IsNullOrEmpty(siteId)) && userCanManageUserViews)
            {
                list = groupsRecords.ToList();
            }
            else if (siteId == "none" && userCanManageUserViews)
            {
                // "none" with the role keeps only groups that have no site assigned.
                list = groupsRecords.Where(x => string.IsNullOrEmpty(x.SiteId)).ToList();
            }
            else
            {
                if (string.IsNullOrEmpty(siteId)) // use default - due to this showing when you click tree icon, always hide
                {
                    // Groups without a site stay visible to every user, alongside the groups of
                    // the user's own sites.
                    var siteList = user.Sites.Select(x => x.Id).ToList();
                    //puts views available to user into a list, and then only displays groups in that list. 
                    list = groupsRecords.Where(x => string.IsNullOrEmpty(x.SiteId) ||
                                                    siteList.Contains(x.SiteId)
                    ).ToList();
                }
                else // not admin, specific site, don't let in if not allowed
                {
                    // Users with the role skip the membership check and can open any site id.
                    if (!userCanManageUserViews && !user.Sites.Any(x => x.Id == siteId))
                    {
                        throw new Exception("Invalid");
                    }
                    // Exact match, so groups with no site are left out when a specific site is
                    // asked for.
                    list = groupsRecords.Where(x => x.SiteId == siteId).ToList();
                }
            }

            foreach (var groupData in list)
            {
                // Segments are requested over the group's own start and end time, so the group
                // record decides the window.
                var segments = await _channelData.GetSegments(groupData.Id, null, groupData.StartTime, groupData.EndTime, true).ConfigureAwait(false);
                if (segments != null && segments.Count > 0)
                {
                    foreach (var chan in groupData.Channels)
                    {
                        // The two channel type values come from different types, so they are
                        // compared by their text names together with the channel number; only the
                        // first segment's channels are consulted.
                        var sc = segments[0].Channels.FirstOrDefault(sc => sc.ChannelType.ToString() == chan.ChannelHeaderType.ToString() && sc.ChannelNumber == chan.ChanNo);

                        if (sc != null)
                        {
                            chan.PointPropsSpanLow = sc.PointProperties.PointPropsSpanLow;
                            chan.PointPropsSpanHigh = sc.PointProperties.PointPropsSpanHigh;
                            chan.PointPropsZoneLow = sc.PointProperties.PointPropsZoneLow;
                            chan.PointPropsZoneHigh = sc.PointProperties.PointPropsZoneHigh;
                            chan.PointPropsIsLogarithmic = sc.PointProperties.PointPropsIsLogarithmic;

                            // Default values are copied alongside the current ones, so the channel
                            // carries both its current span and zone and the defaults.
                            chan.PointPropsSpanLowDefault = sc.PointProperties.PointPropsSpanLowDefault;
                            chan.PointPropsSpanHighDefault = sc.PointProperties.PointPropsSpanHighDefault;
                            chan.PointPropsZoneLowDefault = sc.PointProperties.PointPropsZoneLowDefault;
                            chan.PointPropsZoneHighDefault = sc.PointProperties.PointPropsZoneHighDefault;
                            chan.PointPropsIsLogarithmicDefault = sc.PointProperties.PointPropsIsLogarithmicDefault;
                        }
                    }

                    var channelProperties = await _elasticChannelPropertiesData.GetAllChannelPropertiesByGroupId(groupData.Id).ConfigureAwait(false);

                    foreach (var channelProperty in channelProperties)
                    {
                        // Channels with no stored property record keep whatever
                        // GroupChannelPropertyInfo they already had.
                        var channel = groupData.Channels.FirstOrDefault(c => c.ChannelHeaderType == channelProperty.ChannelHeaderType && c.ChanNo == channelProperty.ChanNo);
                        if (channel != null)
                        {
                            channel.GroupChannelPropertyInfo = channelProperty;
                        }
                    }
                }
            }

            // The returned records are the same objects that were filtered, now with their
            // channels changed.
            return list;
        }
    }
}
