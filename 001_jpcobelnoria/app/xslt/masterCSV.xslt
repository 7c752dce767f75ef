<?xml version="1.0" encoding="utf-8"?>
<!-- The master's ruled items as CSV. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="text"/>
  <xsl:param name="outputdate"/>
  <xsl:param name="mastername"/>
  <xsl:param name="modified"/>
  <xsl:param name="created"/>

  <xsl:template match="/">
    <xsl:value-of select="concat('出力日時,', $outputdate, '&#10;')"/>
    <xsl:value-of select="concat('マスター設定デバイス名,', $mastername, '&#10;')"/>
    <xsl:value-of select="concat('最終更新日時,', $modified, '&#10;')"/>
    <xsl:value-of select="concat('作成日時,', $created, '&#10;')"/>
    <xsl:text>項目,値,一致方式,比較文字列,既定値,重複不可&#10;</xsl:text>
    <xsl:for-each select="/Root/*[name() != 'MasterInfo']/descendant-or-self::*[@rule or @unique = 'true'][not(ancestor::*[@rule])]">
      <xsl:call-template name="path"/>
      <xsl:text>,</xsl:text>
      <xsl:call-template name="value"/>
      <xsl:value-of select="concat(',', @rule, ',')"/>
      <xsl:call-template name="quote"><xsl:with-param name="text" select="@compare"/></xsl:call-template>
      <xsl:text>,</xsl:text>
      <xsl:call-template name="quote"><xsl:with-param name="text" select="@default"/></xsl:call-template>
      <xsl:value-of select="concat(',', @unique, '&#10;')"/>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
