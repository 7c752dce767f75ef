<?xml version="1.0" encoding="utf-8"?>
<!-- Diffs the device (the input) against the master (param): one Item for each master element with a
     rule or a unique mark, compared with the device element at the same path and position. List rules
     are Diff's methods, called as extension functions. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:diff="urn:diff" xmlns:unique="urn:unique" exclude-result-prefixes="diff unique">
  <xsl:include href="path.xslt"/>
  <xsl:output method="xml" indent="yes"/>
  <xsl:param name="master" select="/.."/>

  <xsl:template match="/">
    <Result>
      <xsl:apply-templates select="$master/Root/*[name() != 'MasterInfo']">
        <xsl:with-param name="parent" select="/Root"/>
      </xsl:apply-templates>
    </Result>
  </xsl:template>

  <xsl:template match="*">
    <xsl:param name="parent"/>
    <xsl:variable name="name" select="name()"/>
    <xsl:variable name="position" select="count(preceding-sibling::*[name() = $name]) + 1"/>
    <xsl:variable name="device" select="$parent/*[name() = $name][$position]"/>
    <xsl:variable name="path"><xsl:call-template name="path"/></xsl:variable>
    <!-- A device without the element is given a node without children. -->
    <xsl:variable name="node" select="$device | @rule[not($device)]"/>
    <xsl:choose>
      <xsl:when test="@rule = 'ArrayCheck'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:ArrayCheck(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule = 'ArrayCheckOrder'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:ArrayCheckOrder(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule = 'TripleClickCheck'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:TripleClickCheck(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule = 'ContainerPosition'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:ContainerPosition(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule = 'MatchWithSibling'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:MatchWithSibling(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule = 'MatchWithSibling2'">
        <Item path="{$path}" rule="{@rule}"><xsl:copy-of select="diff:MatchWithSibling2(., $node)"/></Item>
      </xsl:when>
      <xsl:when test="@rule or @unique = 'true'">
        <xsl:variable name="part" select="starts-with(@rule, 'Front') or starts-with(@rule, 'Rear')"/>
        <xsl:variable name="value">
          <xsl:choose>
            <xsl:when test="$device"><xsl:value-of select="$device"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="@default"/></xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:variable name="expected">
          <xsl:choose>
            <xsl:when test="$part"><xsl:value-of select="@compare"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <xsl:variable name="match" select="not(@rule)
            or (starts-with(@rule, 'Front') and starts-with($value, $expected))
            or (starts-with(@rule, 'Rear') and substring($value, string-length($value) - string-length($expected) + 1) = $expected)
            or (not($part) and string($value) = string($expected))"/>
        <xsl:variable name="shared" select="@unique = 'true' and unique:Shared(string($path), string($value))"/>
        <Item path="{$path}" rule="{@rule}" value="{$value}" master="{$expected}" match="{$match and not($shared)}">
          <xsl:if test="@unique = 'true'"><xsl:attribute name="unique">true</xsl:attribute></xsl:if>
          <xsl:if test="$shared"><xsl:attribute name="shared">true</xsl:attribute></xsl:if>
        </Item>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="*">
          <xsl:with-param name="parent" select="$device"/>
        </xsl:apply-templates>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
