<?xml version="1.0" encoding="utf-8"?>
<!-- One inventory line, over a device: its name, date, number of differing items, then its values at
     the paths of the master's ruled items. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="path.xslt"/>
  <xsl:output method="text"/>
  <xsl:param name="devicename"/>
  <xsl:param name="created"/>
  <xsl:param name="count"/>
  <!-- Left out while no master exists: then it stays an empty node-set, equal to no string. -->
  <xsl:param name="mastername" select="/.."/>

  <xsl:template match="/">
    <xsl:value-of select="concat($devicename, ',', $created, ',', $count)"/>
    <xsl:if test="$mastername = string($mastername)">
      <xsl:apply-templates select="document('../conf/master.xml')/Root/*[name() != 'MasterInfo']">
        <xsl:with-param name="parent" select="/Root"/>
      </xsl:apply-templates>
    </xsl:if>
  </xsl:template>

  <xsl:template match="*">
    <xsl:param name="parent"/>
    <xsl:variable name="name" select="name()"/>
    <xsl:variable name="position" select="count(preceding-sibling::*[name() = $name]) + 1"/>
    <xsl:variable name="device" select="$parent/*[name() = $name][$position]"/>
    <xsl:choose>
      <xsl:when test="@rule or @unique = 'true'">
        <xsl:text>,</xsl:text>
        <xsl:call-template name="value">
          <xsl:with-param name="node" select="$device"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="*">
          <xsl:with-param name="parent" select="$device"/>
        </xsl:apply-templates>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
