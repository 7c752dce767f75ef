/*
 * Compares a master XML list with a device XML list and returns annotated XML for the caller to
 * read. Each public method reads the first node of each input iterator and builds a fresh
 * XmlDocument whose root element takes the master node's name. It then appends one output element
 * per compared item, carrying attributes such as match, master, order and part. Some methods treat
 * child lists as unordered sets, some pair children by position, and some pair entries through
 * XPath conditions built from the rule, compare and sibling attributes on the master side. Private
 * helpers normalize keyboard values, quote strings for XPath and build those condition
 * expressions.
 */
namespace jp.co.belnoria.ios.diff {
  using System;
  using System.Xml;
  using System.Xml.XPath;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Xml.Linq;

  /// <summary>
  /// Every method is static and builds its own output document, so calls share no state and can run
  /// in any order.
  /// </summary>
  public class Diff {
    /// <summary>
    /// 配列の診断(順序無し)
    /// </summary>
    public static XPathNodeIterator ArrayCheck(XPathNodeIterator master, XPathNodeIterator device) {
      // A new document is built on each call, and the returned iterator walks nodes of this
      // document rather than nodes of the inputs.
      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      // Only the first node of each input iterator is used, and its element children are the items
      // compared. MoveNext also advances the caller's iterator.
      master.MoveNext();
      var masterNode = master.Current;
      // The output root is named after the master node, and the navigator moves into it so that
      // later AppendChild calls add items under that root.
      var outKey = masterNode.Name;
      outNavi.AppendChildElement("", outKey, "", null);
      outNavi.MoveToChild(outKey, "");
      var masterList = new List<Tuple<string, string>>();
      foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate("*")) {
        // TupleCreate may rewrite the value, so a short keyboard name and its full form can
        // compare equal.
        masterList.Add(TupleCreate(el.Name, el.Value, outKey));
      }

      device.MoveNext();
      var deviceNode = device.Current;
      {
        var deviceList = new List<Tuple<string, string>>();
        foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
          deviceList.Add(TupleCreate(el.Name, el.Value, outKey));
        }
        // Tuples compare by value, so these set operations drop duplicates. For master [a, a, b]
        // and device [a, c], the union is [a, c, b], device-only is [c] and master-only is [b];
        // the repeated a is emitted once.
        var unions = deviceList.Union(masterList).ToList();
        var oldOnly = deviceList.Except(masterList).ToList();
        var newOnly = masterList.Except(deviceList).ToList();

        //すべて
        foreach (var m in unions) {
          // Device-only items keep the device value and get match=extra. Master-only items are
          // emitted empty with match=short and the master value, and shared items get match=true.
          // Every item carries order=false, which SetAttributeValue writes as the text false.
          if (oldOnly.Any(n => n.Equals(m))) {
            //古いほうのみに存在
            var element = new XElement(m.Item1, m.Item2);
            element.SetAttributeValue("match", "extra");//その他
            element.SetAttributeValue("order", false);
            outNavi.AppendChild(element.CreateNavigator());
          } else if (newOnly.Any(n => n.Equals(m))) {
            //新しいほうのみに存在
            var element = new XElement(m.Item1);
            element.SetAttributeValue("match", "short");//足りない
            element.SetAttributeValue("master", m.Item2);
            element.SetAttributeValue("order", false);
            outNavi.AppendChild(element.CreateNavigator());
          } else {
            //両方に存在
            var element = new XElement(m.Item1, m.Item2);
            element.SetAttributeValue("match", "true");//一致
            element.SetAttributeValue("master", m.Item2);
            element.SetAttributeValue("order", false);
            outNavi.AppendChild(element.CreateNavigator());
          }
        }
      }
      // Returns the item elements under the root, not the root wrapper itself.
      return outNavi.Select("./*");
    }

    /// <summary>
    /// 配列の診断(順序あり)
    /// </summary>
    public static XPathNodeIterator ArrayCheckOrder(XPathNodeIterator master, XPathNodeIterator device) {
      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      // Setup matches the unordered check: the first node of each iterator, and an output root
      // named after the master node.
      master.MoveNext();
      var masterNode = master.Current;

      var outKey = masterNode.Name;
      outNavi.AppendChildElement("", outKey, "", null);
      outNavi.MoveToChild(outKey, "");

      var masterList = new List<Tuple<string, string>>();
      foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate("*")) {
        masterList.Add(TupleCreate(el.Name, el.Value, outKey));
      }

      device.MoveNext();
      var deviceNode = device.Current;
      {
        var deviceList = new List<Tuple<string, string>>();
        foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
          deviceList.Add(TupleCreate(el.Name, el.Value, outKey));
        }

        //配列の数比較（長い方に合わせて処理）
        if (deviceList.Count >= masterList.Count) {
          int i = 0;
          for (; i < masterList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            var master_el = masterList[i];
            if (el.Equals(master_el)) {
              element.SetAttributeValue("match", "true");//一致
            }
            else {
              element.SetAttributeValue("match", "false");//不一致
            }
            element.SetAttributeValue("master", master_el.Item2);
            element.SetAttributeValue("order", true);//順序あり
            outNavi.AppendChild(element.CreateNavigator());
          }
          // Extra device items have no counterpart, so they get no master attribute.
          for (; i < deviceList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            element.SetAttributeValue("match", "false");//その他
            element.SetAttributeValue("order", true);//順序あり
            outNavi.AppendChild(element.CreateNavigator());
          }
        }
        else {
          int i = 0;
          for (; i < deviceList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            var master_el = masterList[i];
            if (el.Equals(master_el)) {
              element.SetAttributeValue("match", "true");//一致
            }
            else {
              element.SetAttributeValue("match", "false");//不一致
            }
            element.SetAttributeValue("master", master_el.Item2);
            element.SetAttributeValue("order", true);//順序あり
            outNavi.AppendChild(element.CreateNavigator());
          }
          // Missing device items are emitted empty with the master value. That master attribute is
          // what tells them apart from extra device items, which also have match=false.
          for (; i < masterList.Count; i++) {
            var el = masterList[i];
            var element = new XElement(el.Item1, "");
            element.SetAttributeValue("match", "false");//足りない
            element.SetAttributeValue("master", el.Item2);
            element.SetAttributeValue("order", true);//順序あり
            outNavi.AppendChild(element.CreateNavigator());
          }
        }

        // Returns the item elements, not the root wrapper.
        return outNavi.Select("./*");
      }
    }


    /// <summary>
    /// クリック数の診断
    /// </summary>
    public static XPathNodeIterator TripleClickCheck(XPathNodeIterator master, XPathNodeIterator device) {
      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      master.MoveNext();
      var masterNode = master.Current;

      var outKey = masterNode.Name;
      outNavi.AppendChildElement("", outKey, "", null);
      outNavi.MoveToChild(outKey, "");

      var masterList = new List<Tuple<string, string>>();
      foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate("*")) {
        masterList.Add(TupleCreate(el.Name, el.Value, outKey));
      }
      //マスターが5の場合は無視
      if (masterList.Exists(n => n.Item2 == "5")) {
        masterList.Clear();
      }

      device.MoveNext();
      var deviceNode = device.Current;
      {
        var deviceList = new List<Tuple<string, string>>();
        foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
          deviceList.Add(TupleCreate(el.Name, el.Value, outKey));
        }
        if (deviceList.Exists(n => n.Item2 == "5")) {
          deviceList.Clear();
        }

        // There is one result for the whole list: any mismatch, extra item or missing item clears
        // it. Items carry only the master value and no per-item match attribute.
        bool match = true;
        //配列の数比較（長い方に合わせて処理）
        if (deviceList.Count >= masterList.Count) {
          int i = 0;
          for (; i < masterList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            var master_el = masterList[i];

            if (!el.Equals(master_el)) {
              //不一致
              match = false;
            }
            element.SetAttributeValue("master", master_el.Item2);
            outNavi.AppendChild(element.CreateNavigator());
          }
          for (; i < deviceList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            //その他
            match = false;
            outNavi.AppendChild(element.CreateNavigator());
          }
        }
        else {
          int i = 0;
          for (; i < deviceList.Count; i++) {
            var el = deviceList[i];
            var element = new XElement(el.Item1, el.Item2);
            var master_el = masterList[i];
            if (!el.Equals(master_el)) {
              //不一致
              match = false;
            }
            element.SetAttributeValue("master", master_el.Item2);
            outNavi.AppendChild(element.CreateNavigator());
          }
          for (; i < masterList.Count; i++) {
            var el = masterList[i];
            var element = new XElement(el.Item1, "");
            //足りない
            match = false;
            element.SetAttributeValue("master", el.Item2);
            outNavi.AppendChild(element.CreateNavigator());
          }
        }

        if (match) {
          // The navigator is still on the root element, so the attribute is placed on the root.
          outNavi.CreateAttribute("", "match", "", "true");
        }
        else {
          outNavi.CreateAttribute("", "match", "", "false");
        }

        // Returns the root element itself, so the caller sees the list-wide match attribute
        // together with the items.
        return outNavi.Select(".");
      }
    }


    /// <summary>
    /// 特定の一致方式を持つ要素含む配列同士の比較
    /// </summary>
    public static XPathNodeIterator ContainerPosition(XPathNodeIterator master, XPathNodeIterator device) {
      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      master.MoveNext();
      var masterNode = master.Current;

      var outKey = masterNode.Name;
      // The root is an empty element named after the master node, and the navigator moves into it
      // for the appends below.
      outNavi.AppendChild(new XElement(outKey).CreateNavigator());
      outNavi.MoveToChild(outKey, "");

      device.MoveNext();
      var deviceNode = device.Current;
      // idx is the 1-based position of the current device entry. After the loop it holds the
      // device entry count, which the final pass uses to find master entries beyond that position.
      int idx = 0;
      foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
        idx++;
        var ruleChecked = new List<string>();
        var outEl = new XElement(el.Name);
        outEl.SetAttributeValue("order", "true");
        // Each field of the device entry is copied. Fields that have a ruled master counterpart
        // also get master and match attributes, and the others are copied without attributes.
        foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*")) {

          var matchElement = new XElement(e.Name, e.Value);
          // Every field name is recorded, ruled or not, so the later pass adds only ruled master
          // fields that the device entry lacks.
          ruleChecked.Add(e.Name);

          // Looks up ruled fields with the same name in the master entry at the same position.
          // Here position() counts the element children of the master node.
          string xpath = string.Format("*[position()={0}]/{1}[@rule]", idx, e.Name);
          foreach (XPathNavigator m in (XPathNodeIterator)masterNode.Evaluate(xpath)) {
            var rule = m.GetAttribute("rule", "");
            // Front and Rear rules compare against the compare attribute, not the master text. For
            // compare AB, a Front rule matches ABC and a Rear rule matches XAB. Any other rule
            // requires exact equality with the master text.
            if (rule.StartsWith("Front") || rule.StartsWith("Rear")) {
              //前方一致/後方一致
              var compare = m.GetAttribute("compare", "");
              matchElement.SetAttributeValue("master", compare);
              if (rule.StartsWith("Front") && e.Value.StartsWith(compare)) {
                //team 前方一致
                matchElement.SetAttributeValue("match", true);
                matchElement.SetAttributeValue("part", "front");
              }
              else if (rule.StartsWith("Rear") && e.Value.EndsWith(compare)) {
                //team 後方一致
                matchElement.SetAttributeValue("match", true);
                matchElement.SetAttributeValue("part", "rear");
              }
              else {
                //team一致なし
                matchElement.SetAttributeValue("match", false);
              }
            }
            else if (e.Value == m.Value) {
              //primary_language 文字列同士の比較
              matchElement.SetAttributeValue("master", m.Value);
              matchElement.SetAttributeValue("match", true);
            }
            else {
              //primary_language 比較失敗
              matchElement.SetAttributeValue("master", m.Value);
              matchElement.SetAttributeValue("match", false);
            }
            // Only the first ruled master field with that name is used.
            break;
          }

          //ルールに従って値を検査したものを保持
          outEl.Add(matchElement);
        }

        //デバイス側に存在しない要素でrule指定があった場合は、不一致として追加
        string xpath_not = string.Format("*[position()={0}]/*[@rule]", idx);
        // For a ruled field the device entry lacks, the master attribute is the master text, even
        // when the rule is Front or Rear.
        foreach (XPathNavigator m in (XPathNodeIterator)masterNode.Evaluate(xpath_not)) {
          if (!ruleChecked.Contains(m.Name)) {
            var matchElement = new XElement(m.Name, "");
            matchElement.SetAttributeValue("master", m.Value);
            matchElement.SetAttributeValue("match", false);
            outEl.Add(matchElement);
          }
        }

        outNavi.AppendChild(outEl.CreateNavigator());
      }
      {
        //デバイス側にない位置のMaster要素を不一致として追加
        string xpath_not = string.Format("*[position() > {0}]", idx);
        foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate(xpath_not)) {
          var outEl = new XElement(el.Name);
          outEl.SetAttributeValue("order", "true");
          foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*[@rule]")) {

            var matchElement = new XElement(e.Name);
            var rule = e.GetAttribute("rule", "");

            if (rule.StartsWith("Front") || rule.StartsWith("Rear")) {
              var compare = e.GetAttribute("compare", "");
              matchElement.SetAttributeValue("master", compare);
            }
            else {
              matchElement.SetAttributeValue("master", e.Value);
            }
            matchElement.SetAttributeValue("match", false);
            outEl.Add(matchElement);
          }


          outNavi.AppendChild(outEl.CreateNavigator());
        }
      }

      return outNavi.Select("./*");
    }

    /// <summary>
    /// 兄弟要素による比較を含む要素での比較
    /// </summary>
    public static XPathNodeIterator MatchWithSibling(XPathNodeIterator master, XPathNodeIterator device) {
      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      master.MoveNext();
      var masterNode = master.Current;

      var outKey = masterNode.Name;
      var outEl = new XElement(outKey);
      outNavi.AppendChild(outEl.CreateNavigator());
      outNavi.MoveToChild(outKey, "");

      // One condition list is built per master entry. It holds ruled fields as (name, value or
      // compare, sibling expression, rule), plus the sibling fields their expression selects as
      // (name, value, empty, empty).
      var matchLists = new List<List<Tuple<string, string, string, string>>>();
      foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate("*")) {
        var check = new List<Tuple<string, string, string, string>>();
        foreach (XPathNavigator child in (XPathNodeIterator)el.Evaluate("*[@rule and @sibling]")) {
          var sibling = child.GetAttribute("sibling", "");
          var rule = child.GetAttribute("rule", "");
          // Full rules match against the field text, and any other rule matches against its
          // compare attribute.
          if (rule.StartsWith("Full")) {
            check.Add(Tuple.Create(child.Name, child.Value, sibling, rule));
          }
          else {
            var compare = child.GetAttribute("compare", "");
            check.Add(Tuple.Create(child.Name, compare, sibling, rule));
          }
          // The sibling attribute is evaluated as an XPath expression relative to the master
          // entry, so it can select one or more fields.
          foreach (XPathNavigator s in (XPathNodeIterator)el.Evaluate(sibling)) {
            var t = Tuple.Create(s.Name, s.Value, "", "");
            // MasterComparer counts a sibling tuple as a duplicate when a condition of the same
            // element name is already in the list.
            if (!check.Contains(t, new MasterComparer())) {
              check.Add(t);
            }
          }
        }
        // A master entry with no field carrying both rule and sibling produces no list, and is
        // then neither paired nor reported.
        if (check.Count > 0) {
          matchLists.Add(check);
        }
      }

      device.MoveNext();
      var deviceNode = device.Current;
      {
        // Each device entry is paired with the first remaining list whose whole condition it
        // satisfies.
        foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
          var masterExist = true;
          for (var i = 0; i < matchLists.Count; i++) {
            var conditions = matchLists[i];
            // Every condition, ruled or sibling, must hold. For a ruled field team with Front rule
            // and compare AB, plus sibling name X, the expression is starts-with(team, "AB") and
            // name = "X".
            var xpath = MakeXPathCondition(conditions);
            if ((bool)el.Evaluate(xpath)) {
              masterExist = false;
              var outputElement = new XElement(el.Name);
              outputElement.SetAttributeValue("order", "false");

              //一致する要素が見つかったら、一度出力に乗せて判定用リストから削除
              foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*")) {
                var oe = new XElement(e.Name, e.Value);
                // Pairing has already tested the rule, so paired ruled fields are marked
                // match=true without a second test.
                var matched = conditions.FirstOrDefault(n => n.Item1 == e.Name && !string.IsNullOrEmpty(n.Item3));//sibling属性がある場合のみを取り出す
                if (matched != null) {
                  oe.SetAttributeValue("master", matched.Item2);
                  oe.SetAttributeValue("match", "true");
                  if (matched.Item4.Contains("Front")) {
                    oe.SetAttributeValue("part", "front");
                  }
                  else if (matched.Item4.Contains("Rear")) {
                    oe.SetAttributeValue("part", "rear");
                  }
                }
                outputElement.Add(oe);
              }
              outNavi.AppendChild(outputElement.CreateNavigator());
              // Removing the list lets each master entry pair with at most one device entry. The
              // break also leaves the loop, whose index no longer fits the shortened list.
              matchLists.RemoveAt(i);
              break;
            }
          }
          if (masterExist) {
            //master に存在しないものは、parent ごとそのまま出力
            var outputElement = new XElement(el.Name);
            outputElement.SetAttributeValue("order", "false");
            foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*")) {
              var oe = new XElement(e.Name, e.Value);
              outputElement.Add(oe);
            }
            outNavi.AppendChild(outputElement.CreateNavigator());
          }

        }

        //Masterにあるものの内、一致するものがなかったもの
        foreach (var conditions in matchLists) {
          // A leftover list is reported only if no device entry satisfies it at all. An entry that
          // satisfies it but was already paired with an earlier list stops the report.
          var xpath = string.Format("*[{0}]", MakeXPathCondition(conditions));
          XPathNodeIterator iterator = (XPathNodeIterator)deviceNode.Evaluate(xpath);
          if (iterator.Count == 0) {
            //該当ノードがなかったとき
            var name = "";
            // The reported element takes the name of the first master entry, whichever entry the
            // list came from.
            XPathNodeIterator masterIterator = (XPathNodeIterator)masterNode.Evaluate("*");
            foreach (XPathNavigator n in masterIterator) {
              name = n.Name;
              break;
            }
            if (!string.IsNullOrEmpty(name)) {
              var outputElement = new XElement(name);
              outputElement.SetAttributeValue("order", "false");
              // Only ruled fields are listed, each empty with match=short and the expected value.
              foreach (var mt in conditions) {
                if (!string.IsNullOrEmpty(mt.Item3)) {
                  //Sibling属性付きのみを出力
                  var oe = new XElement(mt.Item1);
                  oe.SetAttributeValue("master", mt.Item2);
                  oe.SetAttributeValue("match", "short");
                  outputElement.Add(oe);
                }
              }
              outNavi.AppendChild(outputElement.CreateNavigator());
            }
          }
        }
        return outNavi.Select("./*");
      }
    }

    /// <summary>
    /// 兄弟要素による比較を含む要素での比較(不足がある場合、一匹狼の処理を追加)
    /// </summary>
    public static XPathNodeIterator MatchWithSibling2(XPathNodeIterator master, XPathNodeIterator device) {

      var doc = new XmlDocument();
      var outNavi = doc.CreateNavigator();
      master.MoveNext();
      var masterNode = master.Current;

      var outKey = masterNode.Name;
      var outEl = new XElement(outKey);
      outNavi.AppendChild(outEl.CreateNavigator());
      outNavi.MoveToChild(outKey, "");

      var matchLists = new List<List<Tuple<string, string, string, string>>>();
      foreach (XPathNavigator el in (XPathNodeIterator)masterNode.Evaluate("*")) {
        var check = new List<Tuple<string, string, string, string>>();
        foreach (XPathNavigator child in (XPathNodeIterator)el.Evaluate("*[@rule and @sibling]")) {
          var sibling = child.GetAttribute("sibling", "");
          var rule = child.GetAttribute("rule", "");
          if (rule.StartsWith("Full")) {
            check.Add(Tuple.Create(child.Name, child.Value, sibling, rule));
          }
          else {
            var compare = child.GetAttribute("compare", "");
            check.Add(Tuple.Create(child.Name, compare, sibling, rule));
          }
          foreach (XPathNavigator s in (XPathNodeIterator)el.Evaluate(sibling)) {
            var t = Tuple.Create(s.Name, s.Value, "", "");
            if (!check.Contains(t, new MasterComparer())) {
              check.Add(t);
            }
          }
        }
        if (check.Count > 0) {
          matchLists.Add(check);
        }
      }


      device.MoveNext();
      var deviceNode = device.Current;
      {
        foreach (XPathNavigator el in (XPathNodeIterator)deviceNode.Evaluate("*")) {
          var masterExist = true;
          for (var i = 0; i < matchLists.Count; i++) {
            var conditions = matchLists[i];
            // Pairing here uses only the exact values of the sibling fields, and the ruled fields
            // are then judged one by one below. If a list has no sibling fields, its condition is
            // true(), so the device entry pairs with that list if it is the first one remaining.
            var xpath = MakeXPathCondition2(conditions);
            if ((bool)el.Evaluate(xpath)) {
              masterExist = false;
              var outputElement = new XElement(el.Name);
              outputElement.SetAttributeValue("order", "false");

              //一致する要素が見つかったら、一度出力に乗せて判定用リストから削除
              foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*")) {
                var oe = new XElement(e.Name, e.Value);
                var matched = conditions.FirstOrDefault(n => n.Item1 == e.Name && !string.IsNullOrEmpty(n.Item3));//sibling属性がある場合のみを取り出す
                if (matched != null) {
                  oe.SetAttributeValue("master", matched.Item2);
                  // Front and Rear set part and test for a prefix or suffix, and any other rule
                  // needs exact equality. For compare AB, the value ABC is a Front match but XAB
                  // is not.
                  if (matched.Item4.Contains("Front")) {
                    oe.SetAttributeValue("part", "front");
                    if (e.Value.StartsWith(matched.Item2)) {
                      oe.SetAttributeValue("match", "true");
                    }
                    else {
                      oe.SetAttributeValue("match", "false");
                    }
                  }
                  else if (matched.Item4.Contains("Rear")) {
                    oe.SetAttributeValue("part", "rear");
                    if (e.Value.EndsWith(matched.Item2)) {
                      oe.SetAttributeValue("match", "true");
                    }
                    else {
                      oe.SetAttributeValue("match", "false");
                    }
                  }
                  else if (matched.Item2 == e.Value) {
                    oe.SetAttributeValue("match", "true");
                  }
                  else {
                    oe.SetAttributeValue("match", "false");
                  }
                }
                outputElement.Add(oe);
              }
              outNavi.AppendChild(outputElement.CreateNavigator());
              // Same one-to-one pairing as in the variant above, so a master entry is consumed by
              // its first device match.
              matchLists.RemoveAt(i);
              break;
            }
          }
          if (masterExist) {
            //master に存在しないものは、parent ごとそのまま検査
            var outputElement = new XElement(el.Name);
            outputElement.SetAttributeValue("order", "false");
            foreach (XPathNavigator e in (XPathNodeIterator)el.Evaluate("*")) {
              var oe = new XElement(e.Name, e.Value);
              outputElement.Add(oe);
            }
            outNavi.AppendChild(outputElement.CreateNavigator());
          }
        }

        //Masterにあるものの内、一致するものがなかったもの
        foreach (var conditions in matchLists) {
          // Leftover lists use the same sibling-only condition, so a list without sibling fields
          // is reported only when the device list has no entries.
          var xpath = string.Format("*[{0}]", MakeXPathCondition2(conditions));
          XPathNodeIterator iterator = (XPathNodeIterator)deviceNode.Evaluate(xpath);
          if (iterator.Count == 0) {
            //該当ノードがなかったとき
            var name = "";
            XPathNodeIterator masterIterator = (XPathNodeIterator)masterNode.Evaluate("*");
            foreach (XPathNavigator n in masterIterator) {
              name = n.Name;
              break;
            }
            if (!string.IsNullOrEmpty(name)) {
              var outputElement = new XElement(name);
              outputElement.SetAttributeValue("order", "false");   
              // key ends as the sibling expression of the last ruled field, and match records
              // whether any ruled field names itself as its sibling.
              var key = "";
              var match = false;
              foreach (var mt in conditions) {
                if (!string.IsNullOrEmpty(mt.Item3)) {
                  //Sibling属性付きのみを出力
                  var oe = new XElement(mt.Item1);
                  oe.SetAttributeValue("master", mt.Item2);
                  oe.SetAttributeValue("match", "short");
                  outputElement.Add(oe);
                  key = mt.Item3;
                  if(key == mt.Item1){
                    match = true;
                  }
                }
              }
              // Only a key that names a condition of the list adds that condition's value.
              if(!match && conditions.Exists((n)=>{return n.Item1 == key;})){
                // Find returns the first condition with that name. For a ruled team with sibling
                // name, where the master name is X, this adds <name master="X">X</name>, so the
                // missing entry can be identified by its key.
                var value = conditions.Find((n)=>{return n.Item1 == key;}).Item2;
                var keyElement = new XElement(key, value);
                keyElement.SetAttributeValue("master",value);
                outputElement.Add(keyElement);                
              }
              outNavi.AppendChild(outputElement.CreateNavigator());
            }
          }
        }
      }
      // Returns the entry elements, not the root wrapper.
      return outNavi.Select("./*");
    }


    /// <summary>
    /// 文字列をXPath内で表現可能な形式へ変更。
    /// </summary>
    private static string XPathLiteral(string value) {
      // if the value contains only a single apostrophe or a single quote,
      // we can just wrap it in the other and return
      if (!value.Contains("\"")) {
        // Any apostrophes stay inside the double quotes, for example it's becomes "it's".
        return "\"" + value + "\"";
      }
      if (!value.Contains("'")) {
        return "'" + value + "'";
      }

      // the value contains both a single quote and a double quote,
      // we need to wrap it in double quotes
      // and concatenate a literal quote, and repeat until all
      // of the text has been covered
      var quotedText = new StringBuilder();
      quotedText.Append("concat(");
      // Splitting on the double quote and joining the pieces with '"' literals rebuilds the text,
      // so a"b'c becomes concat("a", '"', "b'c"). Empty pieces, which come from leading, trailing
      // or doubled quotes, are skipped so that no empty literal is written.
      var subStrings = value.Split('\"');
      for (var i = 0; i < subStrings.Length; ++i) {
        // When i is above 0, the step before it has already written a '"' literal, so a separator
        // is needed before anything else is appended.
        var needComma = i > 0;
        if (subStrings[i] != "") {
          if (i > 0) {
            quotedText.Append(", ");
          }
          quotedText.Append("\"");
          quotedText.Append(subStrings[i]);
          quotedText.Append("\"");
          needComma = true;
        }
        if (i < subStrings.Length - 1) {
          if (needComma) {
            quotedText.Append(", ");
          }
          quotedText.Append("'\"'");
        }
      }
      quotedText.Append(")");
      return quotedText.ToString();
    }

    /// <summary>
    /// 子要素、兄弟要素の条件からのXPath式を作成
    /// </summary>
    private static string MakeXPathCondition(List<Tuple<string, string, string, string>> conditions) {
      var i = 0;
      var sb = new StringBuilder();
      // Conditions are joined with and. Field names go into the expression unquoted as child
      // element tests, and values go through XPathLiteral.
      foreach (var rule in conditions) {
        if (i++ > 0) {
          sb.Append(" and ");
        }

        var matchRule = rule.Item4;

        if (matchRule.StartsWith("Front")) {//前方の検査
          sb.AppendFormat("starts-with({0}, {1})", rule.Item1, XPathLiteral(rule.Item2));
        }
        else if (matchRule.StartsWith("Rear")) {
          // Rear takes the tail of the field with the length of the compare value. For field ABCDE
          // and compare DE, the start is 5 - 2 + 1 = 4, which gives DE.
          sb.AppendFormat("{1} = substring({0}, string-length({0})- string-length({1}) +1)", rule.Item1, XPathLiteral(rule.Item2));
        }
        else {
          // In XPath, = between a child node-set and a string is true if any child with that name
          // has that text.
          sb.AppendFormat("{0} = {1}", rule.Item1, XPathLiteral(rule.Item2));
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// 子要素、兄弟要素の条件からのXPath式を作成(兄弟要素のみで条件判定)
    /// </summary>
    private static string MakeXPathCondition2(List<Tuple<string, string, string, string>> conditions) {
      var i = 0;
      var sb = new StringBuilder();
      foreach (var rule in conditions) {
        var sibling = rule.Item3;
        // Ruled fields are skipped, so their Front, Rear or Full rules play no part in pairing.
        if (string.IsNullOrEmpty(sibling)) {
          //兄弟要素への参照を持たない場合のみを対象とする
          if (i++ > 0) {
            sb.Append(" and ");
          }
          // For a master entry with sibling fields name X and id 7, the result is name = "X" and
          // id = "7".
          sb.AppendFormat("{0} = {1}", rule.Item1, XPathLiteral(rule.Item2));
        }
      }
      // No sibling-less condition: every entry is selected, as an empty "and" is true.
      return i > 0 ? sb.ToString() : "true()";
    }

    /// <summary>
    /// Sets an existing attribute or creates a new one on the first child of the navigator's
    /// current node, then returns to that node. The existing-attribute path steps up twice, from
    /// attribute to child and from child to start. The create path steps up once, since
    /// CreateAttribute leaves the navigator on the element.
    /// </summary>
    private static void SetAttribute(XPathNavigator navi, string name, string value) {
      navi.MoveToFirstChild();
      if (navi.MoveToAttribute(name, "")) {
        navi.SetValue(value);
        navi.MoveToParent();
      }
      else {
        navi.CreateAttribute("", name, "", value);
      }
      navi.MoveToParent();
    }

    /// <summary>
    /// Builds the (name, value) tuple used for comparisons. Under an AppleKeyboards node, four
    /// short keyboard identifiers without an @ part are expanded, so en_US compares equal to
    /// en_US@hw=US;sw=QWERTY. Values containing @, other identifiers and values under other nodes
    /// pass through unchanged.
    /// </summary>
    private static Tuple<string, string> TupleCreate(string name, string value, string nodeName) {

      var str = value;
      if (nodeName == "AppleKeyboards" && !value.Contains('@')) {
        if(value == "ja_JP-Kana"){
          str = "ja_JP-Kana@sw=Kana;hw=US";
        }else if(value == "ja_JP-Romaji"){
          str = "ja_JP-Romaji@sw=QWERTY-Japanese;hw=US";
        }else if(value == "emoji"){
          str = "emoji@sw=Emoji";
        }else if(value == "en_US"){
          str = "en_US@hw=US;sw=QWERTY";
        }else{
          str = value;
        }
      }      
      return Tuple.Create(name, str);
    }
  }
}
