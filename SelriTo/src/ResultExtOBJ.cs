/*
 * Holds a list of PayChannel entries as extended result data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SelriTo;

namespace SelriTo
{
  [Serializable]
    public class ResultExtOBJ
    {
      /// <summary>
      /// Never initialized here, so PaymentDetail is null until assigned.
      /// </summary>
      List < PayChannel> PaymentDetail_;
      public List<PayChannel> PaymentDetail
      {
          get { return PaymentDetail_; }
          set { PaymentDetail_ = value; }
      }
    }

}
