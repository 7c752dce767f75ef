<?xml version="1.0" encoding="utf-8"?>
<!-- One device's diff result (DiffManager.test) as CSV: item, device value, master value, match. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="text"/>
  <xsl:param name="outputdate"/>
  <xsl:param name="mastername"/>
  <xsl:param name="devicename"/>
  <xsl:param name="modified"/>
  <xsl:param name="created"/>
  <xsl:param name="count"/>

  <xsl:template match="/">
    <xsl:value-of select="concat('出力日時,', $outputdate, '&#10;')"/>
    <xsl:value-of select="concat('デバイス名,', $devicename, '&#10;')"/>
    <xsl:value-of select="concat('取得日時,', $created, '&#10;')"/>
    <xsl:value-of select="concat('マスター設定デバイス名,', $mastername, '&#10;')"/>
    <xsl:value-of select="concat('マスター最終更新日時,', $modified, '&#10;')"/>
    <xsl:value-of select="concat('差異がある項目数,', $count, '&#10;')"/>
    <xsl:text>項目,デバイスの値,マスターの値,一致&#10;</xsl:text>
    <xsl:for-each select="/Result/Item[@value]">
      <xsl:value-of select="concat(@path, ',')"/>
      <xsl:call-template name="cells"><xsl:with-param name="value" select="@value"/></xsl:call-template>
    </xsl:for-each>
    <xsl:for-each select="/Result/Item//*[@match]">
      <xsl:value-of select="concat(ancestor::Item/@path, '/', name(), ',')"/>
      <xsl:call-template name="cells"><xsl:with-param name="value" select="normalize-space(.)"/></xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <!-- The device value, the master value and the match cells of a result. -->
  <xsl:template name="cells">
    <xsl:param name="value"/>
    <xsl:call-template name="quote"><xsl:with-param name="text" select="$value"/></xsl:call-template>
    <xsl:text>,</xsl:text>
    <xsl:call-template name="quote"><xsl:with-param name="text" select="@master"/></xsl:call-template>
    <xsl:text>,</xsl:text>
    <xsl:choose>
      <xsl:when test="@match = 'true'">○&#10;</xsl:when>
      <xsl:otherwise>×&#10;</xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
