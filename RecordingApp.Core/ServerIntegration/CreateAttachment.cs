/*
 * One attachment of a posted message: the kind of item and its server id.
 */
using System;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.DataModel.ServerIntegration
{
	public class CreateAttachment
	{
		public AttachmentType Type { get; set; }
		public Guid AttachedItemId { get; set; }
	}
}
