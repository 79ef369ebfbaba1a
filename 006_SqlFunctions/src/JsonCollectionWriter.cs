using System;

namespace SqlFunctions
{
	/// <summary>
	/// Writes the results of a service operation as a JSON collection.
	/// </summary>
	internal sealed class JsonCollectionWriter : JsonFeedWriter
	{
		/// <summary>
		/// Set the namespace and metadata-links.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void PrepareResponse(RequestContext context)
		{
			base.PrepareResponse(context);

			IsEntryFormat = false;
			this.CollectionTitle = "Collection(" + ContainerName + "." + TitleName + "Output)";

			if (EntitySet != null)
			{
				PropertyMap.Clear();
				for (int i = 0; i < EntitySet.Outputs.C(); i++)
				{
					QueryOptions option = (QueryOptions)EntitySet.Outputs.D(i);
					string name = option.Alias;
					string serviceName = option.Top;
					if (Utilities.IsNullOrEmpty(serviceName)) { serviceName = option.Alias; }
					string kind = option.Where;
					PropertyMap.a(name.ToLower(), new MappedProperty(serviceName, kind));
				}
			}
		}

		/// <summary>
		/// Answer with status 204 when the operation declares no outputs and no records were written.
		/// </summary>
		/// <param name="context">The current context.</param>
		public override void FinishResponse(RequestContext context)
		{
			bool flag = HeaderWritten || (EntitySet == null) || ((EntitySet.Outputs != null) && (EntitySet.Outputs.C() != 0)) || (ItemIndex > 0);

			if (!flag)
			{
				AttributeItem frame = context.GetItem("_response");
				if (frame != null)
				{
					frame.SetAttr("statuscode", "" + 204);
				}
			}
			else
			{
				base.FinishResponse(context);
			}
		}

		/// <summary>
		/// Set the status code of the response.
		/// </summary>
		/// <param name="context">Context of the request.</param>
		protected internal override void ApplyStatusCode(RequestContext context, bool error)
		{
			AttributeItem response = context.GetItem("_response");
			if (response != null)
			{
				if (error)
				{
					response.SetAttr("statuscode", "400");
				}
				else
				{
					response.SetAttr("statuscode", "200");
				}
			}
		}
	}
}
