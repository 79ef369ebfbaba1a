/*
 * Exposes a running FeedContext to called code as an item-based API. It covers reading input
 * attributes, building an output item and pushing it to the current handler, querying feeds, and
 * calling other functions or operations, either directly, with a callback, or asynchronously. The
 * shared SavedState holds three things: in trailer, the FeedContext that calls, queries and object
 * lookups go to; in extra, the output item; and in header, the handler that PushItem hands items
 * to. input_item and metaItem wrap the context's current row and current item. The synchronous
 * Call overloads funnel into a few methods that reject a call with neither name nor operation,
 * replace missing items with fresh empty ones, require ItemAccessor items, and refuse output items
 * whose inner item is not free.
 */
using System;
using System.Collections;
using MelmeTro;
namespace Ciphers
{
    internal sealed class MirorelCallContext : MelmeTro.MIRORELContext
    {
        private const string OperationRequiredMessage = "The operation must be specified.";
        /// <summary>
        /// Wraps the context's current row, or stays null when there is none; the GetInput methods
        /// and GetInputItem read it.
        /// </summary>
        private ItemAccessor input_item;
        /// <summary>
        /// Wraps the context's current item, which GetFeedItems passes to every query as the meta
        /// item.
        /// </summary>
        private ItemAccessor metaItem;
        /// <summary>
        /// header holds the handler for pushed items, trailer the wrapped FeedContext, and extra
        /// the output item.
        /// </summary>
        private BufferedZipSink.SavedState state;
        /// <summary>
        /// Takes the pending row as the output item, the current row as the input and the current
        /// item as the meta item. Each is wrapped only when it is an AnnotationSource; otherwise
        /// its field stays null. A non-null current function that is not an IMetadataHandler makes
        /// the final cast throw.
        /// </summary>
        public MirorelCallContext(FeedContext rt)
        {
            state = new BufferedZipSink.SavedState();
            state.header = null;
            state.trailer = null;
            input_item = null;
            metaItem = null;
            state.extra = null;
            state.trailer = rt;
            AnnotationSource cm;
            if (!System.Object.ReferenceEquals((cm = rt.GetPendingRow() as AnnotationSource), null))
            {
                state.extra = new ItemAccessor(cm);
                // Output and meta items are marked persistent; the input item is not.
                state.extra.set_persistentItemState(true);
            }

            if (!System.Object.ReferenceEquals((cm = rt.GetCurrentRow() as AnnotationSource), null))
            {
                input_item = new ItemAccessor(cm);
            }

            if (!System.Object.ReferenceEquals((cm = rt.GetCurrentItem() as AnnotationSource), null))
            {
                metaItem = new ItemAccessor(cm);
                metaItem.set_persistentItemState(true);
            }

            state.header = (IMetadataHandler)rt.GetCurrentFunction();
        }

        /// <summary>
        /// Builds the context from ready-made accessors. ops and ips are marked persistent at once,
        /// so both must be non-null, while a is only stored.
        /// </summary>
        public MirorelCallContext(FeedContext smhl, ItemAccessor a, ItemAccessor ops, ItemAccessor ips, IMetadataHandler rfm)
        {
            state = new BufferedZipSink.SavedState();
            state.header = null;
            state.trailer = null;
            input_item = null;
            metaItem = null;
            state.extra = null;
            state.trailer = smhl;
            state.extra = ops;
            state.extra.set_persistentItemState(true);
            input_item = a;
            metaItem = ips;
            metaItem.set_persistentItemState(true);
            state.header = rfm;
        }

        /// <summary>
        /// Appends to the output item through AppendAttr, whereas SetOutput goes through SetAttr.
        /// </summary>
        public void AddAttribute(System.String sn, System.String gg)
        {
            state.extra.AppendAttr(sn, gg);
        }

        public void Call(System.String fz)
        {
            // Only null is rejected here; any other name goes straight to the context with no
            // input, callback or outputs.
            if (System.Object.ReferenceEquals(fz, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            state.trailer.CallFunction(fz, null, null, null, null);
        }

        public void Call(MelmeTro.MIRORELOperation br)
        {
            if (System.Object.ReferenceEquals(br, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            state.trailer.CallOperation(br, null, null, null, null);
        }

        /// <summary>
        /// Async overloads fill the missing arguments with null and share the five-argument
        /// CallAsync.
        /// </summary>
        public void CallAsync(System.String au)
        {
            CallAsync(au, null, null, null, null);
        }

        public void Call(MelmeTro.MIRORELOperation rp, MelmeTro.MIRORELItem st)
        {
            CallInternal(null, rp, st);
        }

        public void Call(System.String ehm, MelmeTro.MIRORELItem t)
        {
            CallInternal(ehm, null, t);
        }

        /// <summary>
        /// When both a name and an operation are given, the name is used. A null item becomes a
        /// fresh, empty, non-persistent ItemAccessor, and a MIRORELItem of any other class is
        /// rejected before the call.
        /// </summary>
        public void CallInternal(System.String ixx, MelmeTro.MIRORELOperation sdi, MelmeTro.MIRORELItem rhc)
        {
            ItemAccessor rb = null;
            if (System.Object.ReferenceEquals(ixx, null) && System.Object.ReferenceEquals(sdi, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            if (System.Object.ReferenceEquals(rhc, null))
            {
                rhc = new ItemAccessor(new AnnotationSource());
            }

            if (rhc is ItemAccessor)
            {
                rb = (ItemAccessor)rhc;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (!System.Object.ReferenceEquals(ixx, null))
            {
                state.trailer.CallFunction(ixx, rb.getInnerItem(), null, null, null);
            }
            else
            {
                state.trailer.CallOperation(sdi, rb.getInnerItem(), null, null, null);
            }
        }

        public void CallAsync(System.String rt, MelmeTro.MIRORELItem byu)
        {
            CallAsync(rt, byu, null, null, null);
        }

        public void Call(System.String br, MelmeTro.MIRORELItem sp, MelmeTro.MIRORELCallback p)
        {
            CallWithCallback(br, null, sp, p);
        }

        public void Call(MelmeTro.MIRORELOperation iaj, MelmeTro.MIRORELItem ll, MelmeTro.MIRORELCallback nv)
        {
            CallWithCallback(null, iaj, ll, nv);
        }

        /// <summary>
        /// Same checks as CallInternal. The caller's callback is wrapped in an
        /// ItemCallbackForwarder, and that wrapper is what the context receives.
        /// </summary>
        public void CallWithCallback(System.String stp, MelmeTro.MIRORELOperation ns, MelmeTro.MIRORELItem np, MelmeTro.MIRORELCallback uu)
        {
            ItemAccessor inputItem = null;
            ItemCallbackForwarder jh = null;
            if (System.Object.ReferenceEquals(stp, null) && System.Object.ReferenceEquals(ns, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            if (System.Object.ReferenceEquals(np, null))
            {
                np = new ItemAccessor(new AnnotationSource());
            }

            if (np is ItemAccessor)
            {
                inputItem = (ItemAccessor)np;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            jh = new ItemCallbackForwarder(uu);
            if (!System.Object.ReferenceEquals(stp, null))
            {
                state.trailer.CallFunction(stp, inputItem.getInnerItem(), jh, null, null);
            }
            else
            {
                state.trailer.CallOperation(ns, inputItem.getInnerItem(), jh, null, null);
            }
        }

        public void CallAsync(System.String swp, MelmeTro.MIRORELItem od, MelmeTro.MIRORELCallback xw)
        {
            CallAsync(swp, od, xw, null, null);
        }

        public void Call(System.String yp, MelmeTro.MIRORELItem ln, MelmeTro.MIRORELCallback xb, MelmeTro.MIRORELItem cta)
        {
            CallWithCallbackAndOutput(yp, null, ln, xb, cta);
        }

        public void Call(MelmeTro.MIRORELOperation oe, MelmeTro.MIRORELItem nl, MelmeTro.MIRORELCallback mf, MelmeTro.MIRORELItem xm)
        {
            CallWithCallbackAndOutput(null, oe, nl, mf, xm);
        }

        /// <summary>
        /// A missing output item is created and marked persistent. Defaults are filled in before
        /// the type checks, so only caller-supplied items can fail them. A supplied output item
        /// whose isInnerItemFree is false is refused before anything is called.
        /// </summary>
        public void CallWithCallbackAndOutput(System.String pf, MelmeTro.MIRORELOperation fsf, MelmeTro.MIRORELItem xc, MelmeTro.MIRORELCallback gka, MelmeTro.MIRORELItem grv)
        {
            ItemAccessor inputItem = null;
            ItemAccessor outputItem = null;
            ItemCallbackForwarder jh = null;
            if (System.Object.ReferenceEquals(pf, null) && System.Object.ReferenceEquals(fsf, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            if (System.Object.ReferenceEquals(xc, null))
            {
                xc = new ItemAccessor(new AnnotationSource());
            }

            if (System.Object.ReferenceEquals(grv, null))
            {
                grv = new ItemAccessor(new AnnotationSource());
                ((ItemAccessor)grv).set_persistentItemState(true);
            }

            if (xc is ItemAccessor)
            {
                inputItem = (ItemAccessor)xc;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (grv is ItemAccessor)
            {
                outputItem = (ItemAccessor)grv;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (!outputItem.isInnerItemFree())
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "Input item cannot be used as an output item for another operation.");
            }

            jh = new ItemCallbackForwarder(gka);
            if (!System.Object.ReferenceEquals(pf, null))
            {
                state.trailer.CallFunction(pf, inputItem.getInnerItem(), jh, outputItem.getInnerItem(), null);
            }
            else
            {
                state.trailer.CallOperation(fsf, inputItem.getInnerItem(), jh, outputItem.getInnerItem(), null);
            }
        }

        public void CallAsync(System.String gie, MelmeTro.MIRORELItem jp, MelmeTro.MIRORELCallback kk, MelmeTro.MIRORELItem yc)
        {
            CallAsync(gie, jp, kk, yc, null);
        }

        public void Call(System.String lv, MelmeTro.MIRORELItem qu, MelmeTro.MIRORELCallback tc, MelmeTro.MIRORELItem cc, MelmeTro.MIRORELItem dss)
        {
            CallWithOutputs(lv, null, qu, tc, cc, dss);
        }

        public void CallOperationWithOutputs(MelmeTro.MIRORELOperation sau, MelmeTro.MIRORELItem abt, MelmeTro.MIRORELCallback asf, MelmeTro.MIRORELItem sr, MelmeTro.MIRORELItem rd)
        {
            CallWithOutputs(null, sau, abt, asf, sr, rd);
        }

        /// <summary>
        /// Applies the output-item rules to both extra items. The last one is passed to the context
        /// as the fifth argument of CallFunction or CallOperation.
        /// </summary>
        public void CallWithOutputs(System.String kxa, MelmeTro.MIRORELOperation dhe, MelmeTro.MIRORELItem nmo, MelmeTro.MIRORELCallback buu, MelmeTro.MIRORELItem nei, MelmeTro.MIRORELItem ft)
        {
            ItemAccessor inputItem = null;
            ItemAccessor outputItem = null;
            ItemAccessor pipelineItem = null;
            ItemCallbackForwarder jh = null;
            if (System.Object.ReferenceEquals(kxa, null) && System.Object.ReferenceEquals(dhe, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:call", OperationRequiredMessage);
            }

            if (System.Object.ReferenceEquals(nmo, null))
            {
                nmo = new ItemAccessor(new AnnotationSource());
            }

            if (System.Object.ReferenceEquals(nei, null))
            {
                nei = new ItemAccessor(new AnnotationSource());
                ((ItemAccessor)nei).set_persistentItemState(true);
            }

            if (System.Object.ReferenceEquals(ft, null))
            {
                ft = new ItemAccessor(new AnnotationSource());
                ((ItemAccessor)ft).set_persistentItemState(true);
            }

            if (nmo is ItemAccessor)
            {
                inputItem = (ItemAccessor)nmo;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (nei is ItemAccessor)
            {
                outputItem = (ItemAccessor)nei;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (ft is ItemAccessor)
            {
                pipelineItem = (ItemAccessor)ft;
            }
            else
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
            }

            if (!outputItem.isInnerItemFree())
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "Input item cannot be used as an output item for another operation.");
            }

            if (!pipelineItem.isInnerItemFree())
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "Input item cannot be used as an output item for another operation.");
            }

            jh = new ItemCallbackForwarder(buu);
            if (!System.Object.ReferenceEquals(kxa, null))
            {
                state.trailer.CallFunction(kxa, inputItem.getInnerItem(), jh, outputItem.getInnerItem(), pipelineItem.getInnerItem());
            }
            else
            {
                state.trailer.CallOperation(dhe, inputItem.getInnerItem(), jh, outputItem.getInnerItem(), pipelineItem.getInnerItem());
            }
        }

        /// <summary>
        /// Unlike the synchronous calls, nothing is defaulted: null items are passed on as null,
        /// only a name is accepted, and the callback goes to RequestWithCallback without a
        /// forwarder. A missing name is reported under mirorel:callasync. Items are cast to
        /// ItemAccessor, so another item class makes the cast throw, and both free checks run
        /// before the request is made.
        /// </summary>
        public void CallAsync(System.String pso, MelmeTro.MIRORELItem gow, MelmeTro.MIRORELCallback cmu, MelmeTro.MIRORELItem ayy, MelmeTro.MIRORELItem itu)
        {
            if (System.Object.ReferenceEquals(pso, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:callasync", OperationRequiredMessage);
            }

            AnnotationSource inputItem, outputItem, pipelineItem;
            inputItem = null;
            outputItem = null;
            pipelineItem = null;
            if (!System.Object.ReferenceEquals(gow, null))
            {
                inputItem = ((ItemAccessor)gow).getInnerItem();
            }

            if (!System.Object.ReferenceEquals(ayy, null))
            {
                outputItem = ((ItemAccessor)ayy).getInnerItem();
            }

            if (!System.Object.ReferenceEquals(itu, null))
            {
                pipelineItem = ((ItemAccessor)itu).getInnerItem();
            }

            if (!System.Object.ReferenceEquals(ayy, null) && !((ItemAccessor)ayy).isInnerItemFree())
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "Input item cannot be used as an output item for another operation.");
            }

            if (!System.Object.ReferenceEquals(itu, null) && !((ItemAccessor)itu).isInnerItemFree())
            {
                throw new MelmeTro.MIRORELException("mirorel:call", "Input item cannot be used as an output item for another operation.");
            }

            state.trailer.RequestWithCallback(pso, inputItem, cmu, outputItem, pipelineItem);
        }

        /// <summary>
        /// Removes attributes from the output item by name; PushItem passes "*".
        /// </summary>
        public void Clear(System.String dmp)
        {
            state.extra.ClearAttrs(dmp);
        }

        /// <summary>
        /// New items are marked persistent, like the default output items in the call methods.
        /// </summary>
        public MelmeTro.MIRORELItem CreateItem()
        {
            AnnotationSource eh = new AnnotationSource();
            ItemAccessor lin = new ItemAccessor(eh);
            lin.set_persistentItemState(true);
            return lin;
        }

        public MelmeTro.MIRORELItem CombineItems(MelmeTro.MIRORELItem[] cx)
        {
            AnnotationSource mz = new AnnotationSource();
            if (!System.Object.ReferenceEquals(cx, null))
            {
                ObjectList yi = new ObjectList();
                for (int tw = 0; tw < cx.Length; tw++)
                {
                    if (!System.Object.ReferenceEquals(cx[tw], null))
                    {
                        yi.Add(cx[tw]);
                    }
                }
            }

            ItemAccessor yf = new ItemAccessor(mz);
            yf.set_persistentItemState(true);
            return yf;
        }

        public FeedContext GetUnderlyingContext()
        {
            FeedContext jem = state.trailer;
            return jem;
        }

        public MelmeTro.MIRORELItem[] GetFeed(System.String xk, MelmeTro.MIRORELItem hy)
        {
            // Queries run as the user on top of the context's CurrentUser stack, read with Peek so
            // the entry stays in place.
            FeedCache chp = new FeedCache(state.trailer, (System.String)state.trailer.CurrentUser.Peek(), xk);
            MelmeTro.MIRORELItem[] gaj = GetFeedItems(chp, hy, null);
            return gaj;
        }

        public MelmeTro.MIRORELItem[] GetFeed(System.String qgl, MelmeTro.MIRORELItem jb, MelmeTro.MIRORELItem mb)
        {
            FeedCache chp = new FeedCache(state.trailer, (System.String)state.trailer.CurrentUser.Peek(), qgl);
            MelmeTro.MIRORELItem[] vh = GetFeedItems(chp, jb, mb);
            return vh;
        }

        public System.String GetInput(System.String djt)
        {
            // Returns null when the attribute's value is not a string.
            String input_value = input_item.GetAttr(djt) as System.String;
            return input_value;
        }

        public System.String GetInput(System.String dmy, System.Int32 ikt)
        {
            // Reads one value of a possibly repeated attribute by index, with null for non-string
            // values.
            System.Object loq = input_item.GetAttr(dmy, ikt);
            return loq as System.String;
        }

        public System.Int32 GetInputCount(System.String itn)
        {
            System.Int32 grg = input_item.GetAttrCount(itn);
            return grg;
        }

        public MelmeTro.MIRORELItem GetInputItem()
        {
            // Null when the context had no current row.
            MelmeTro.MIRORELItem xqt = input_item as MelmeTro.MIRORELItem;
            return xqt;
        }

        public MelmeTro.MIRORELItem GetMetaItem()
        {
            MelmeTro.MIRORELItem rhf = metaItem as MelmeTro.MIRORELItem;
            return rhf;
        }

        public MelmeTro.MIRORELItem GetOutputItem()
        {
            return state.extra as MelmeTro.MIRORELItem;
        }

        public System.String MapPath(System.String zl)
        {
            System.String hb;
            // A null path maps to null; any other path is resolved through
            // StringUtil.ResolveFullPath against the context.
            if (System.Object.ReferenceEquals(zl, null))
            {
                hb = null;
            }
            else
            {
                hb = StringUtil.ResolveFullPath(state.trailer, zl);
            }

            return hb;
        }

        public void PushItem()
        {
            // Pushing needs a handler, which the first constructor takes from the context's
            // current function.
            if (System.Object.ReferenceEquals(state.header, null))
            {
                throw new MelmeTro.MIRORELException("mirorel:push", "Callback can't be null.");
            }

            // The output item is sent to the handler and then cleared in finally, so the next item
            // starts empty even if the handler throws. With ProjectItems on, the handler gets the
            // result of AnnotationSource.x instead of the output item; if that result is not an
            // AnnotationSource, the as cast passes null.
            try
            {
                AnnotationSource rn = state.extra.getInnerItem();
                if (state.trailer.OutputOptions.ProjectItems)
                {
                    rn = AnnotationSource.x(rn, true) as AnnotationSource;
                }

                state.header.ProcessItem(state.trailer, rn);
            }
            finally
            {
                Clear("*");
            }
        }

        /// <summary>
        /// Title and description are set, replacing any earlier values, and any other attributes
        /// already on the output item are pushed with them.
        /// </summary>
        public void PushItem(System.String oha, System.String wda)
        {
            state.extra.SetAttr("rss:title", oha);
            state.extra.SetAttr("rss:description", wda);
            PushItem();
        }

        public void SetOutput(System.String sn, System.String gg)
        {
            state.extra.SetAttr(sn, gg);
        }

        public void SetOutput(System.String oje, System.String uev, System.Int32 giv)
        {
            state.extra.SetAttr(oje, uev, giv);
        }

        public System.Object GetService(System.String sj)
        {
            // Services are obtained from the context's CreateService on every request.
            System.Object services = state.trailer.CreateService(sj);
            return services;
        }

        public System.Object GetObject(System.String ak)
        {
            System.Object objects = state.trailer.GetObject(ak);
            return objects;
        }

        public void SetObject(System.String ot, System.Object pc)
        {
            state.trailer.SetObject(ot, pc);
        }

        public MelmeTro.MIRORELItem[] GetFeed(MelmeTro.MIRORELOperation vb, MelmeTro.MIRORELItem as_)
        {
            FeedCache chp = new FeedCache(state.trailer, (System.String)state.trailer.CurrentUser.Peek(), vb);
            MelmeTro.MIRORELItem[] gaj = GetFeedItems(chp, as_, null);
            return gaj;
        }

        public MelmeTro.MIRORELItem[] GetFeed(MelmeTro.MIRORELOperation by, MelmeTro.MIRORELItem uz, MelmeTro.MIRORELItem ae)
        {
            FeedCache chp = new FeedCache(state.trailer, (System.String)state.trailer.CurrentUser.Peek(), by);
            System.Object cl = GetFeedItems(chp, uz, ae);
            return cl as MelmeTro.MIRORELItem[];
        }

        /// <summary>
        /// Unwraps the optional input and output items and the meta item, each possibly null, then
        /// runs the query through the context. Each returned AnnotationSource is wrapped in a new
        /// ItemAccessor that is not marked persistent, keeping the result order; for example, a
        /// query returning 3 rows gives 3 accessors at indexes 0 to 2.
        /// </summary>
        private MelmeTro.MIRORELItem[] GetFeedItems(FeedCache wsm, MelmeTro.MIRORELItem gr, MelmeTro.MIRORELItem abu)
        {
            AnnotationSource rgn = null;
            if (!System.Object.ReferenceEquals(gr, null))
            {
                rgn = ((ItemAccessor)gr).getInnerItem();
            }

            AnnotationSource kch = null;
            if (!System.Object.ReferenceEquals(abu, null))
            {
                kch = ((ItemAccessor)abu).getInnerItem();
            }

            AnnotationSource faf = null;
            if (!System.Object.ReferenceEquals(metaItem, null))
            {
                faf = metaItem.getInnerItem();
            }

            ArrayList lpv = state.trailer.RunQuery(wsm, rgn, kch, faf);
            MelmeTro.MIRORELItem[] qhc = new MelmeTro.MIRORELItem[((ObjectList)lpv).GetCount()];
            int jbn = 0;
            while (jbn < ((ObjectList)lpv).GetCount())
            {
                qhc[jbn] = new ItemAccessor((AnnotationSource)((ObjectList)lpv).Get(jbn));
                jbn++;
            }

            return qhc;
        }

        public MelmeTro.MIRORELIterator Iterate(MelmeTro.MIRORELOperation kc, MelmeTro.MIRORELItem qo)
        {
            // ListAccess receives this context together with the operation and the input item.
            System.Object yx = new ListAccess(this, kc, qo);
            return (MelmeTro.MIRORELIterator)yx;
        }

        public MelmeTro.MIRORELIterator Iterate(System.String yfc, MelmeTro.MIRORELItem rk)
        {
            System.Object yx = new ListAccess(this, yfc, rk);
            return yx as MelmeTro.MIRORELIterator;
        }
    }
}
