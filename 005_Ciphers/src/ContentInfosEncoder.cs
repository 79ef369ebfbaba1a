using System;

namespace Ciphers {

sealed class ContentInfosEncoder : SegmentGroup {
public ContentInfosEncoder()
    : base() {
Tag = 48;
}
public override void Encode(BerStream output) {
    BerStream stream = new BerStream();
    int i = 0;
    while (i < this.Children.GetCount())
    {
      if (!(this.Children.Get(i) is ContentInfo))
        throw new CodecException(222, "Type validation error in ContentInfos.");
      ((ContentInfo)this.Children.Get(i)).Encode(stream);
      i++;
    }

    stream.SetTag(Tag);

    output.WriteSegment(stream.BuildEncoded());
    }

protected internal override Asn1Element CreateItem() {
    return new ContentInfo();
}
}
}
