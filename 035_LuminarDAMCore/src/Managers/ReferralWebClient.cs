/*
 * Adds no members beyond BaseWebClient and IReferralWebClient.
 */
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Managers;

public class ReferralWebClient : BaseWebClient, IReferralWebClient
{
}
